namespace Torvotor.Core.Service.Dto.Worker
{
    /// <summary>
    /// Where a worker is, as sent to the server. Time is UTC, yyyy-MM-dd HH:mm:ss.
    /// </summary>
    public class WorkerLocationDto
    {
        public string WorkerBizId { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public float Speed { get; set; }
        public float Bearing { get; set; }
        public string Time { get; set; }
    }
}
