using System;
using System.Net;
using System.Threading.Tasks;
using Java.IO;
using Torvotor.App.Android.Helpers;
using Torvotor.Common.Logging;
using Torvotor.Core.DataAccess.Model;

namespace Torvotor.App.Android.Adapters
{
    /// <summary>
    /// A media file of a work order, site, customer or installation: the server's record (null for
    /// files found only on the device) and where the file lies, or will lie, in the media folder.
    /// </summary>
    public class MultimediaItemEntity
    {
        public enum LocalMultimediaEntityStatus
        {
            Online,
            Downloading,
            Offline
        }

        private bool downloading;

        public MultimediaItemEntity(EntityMedia entity, object parentEntity)
        {
            Entity = entity;
            if (entity != null)
            {
                EntityType = entity.IsImage() ? MultimediaType.Image : entity.IsVideo() ? MultimediaType.Video : MultimediaType.Document;
                string subFolder = EntityType == MultimediaType.Image ? Constants.PictureSubFolder : EntityType == MultimediaType.Video ? Constants.VideoSubFolder : Constants.DocumentSubFolder;
                File = new File(ApplicationFileSystemHelper.GetEntitySubFolder(parentEntity, subFolder), entity.Name);
            }
        }

        public EntityMedia Entity { get; private set; }

        public File File { get; set; }

        public MultimediaType EntityType { get; set; }

        public bool IsFileExists
        {
            get { return File != null && File.Exists(); }
        }

        /// <summary>
        /// Offline once the file is on the device; only Downloading is kept when set.
        /// </summary>
        public LocalMultimediaEntityStatus EntityStatus
        {
            get { return downloading ? LocalMultimediaEntityStatus.Downloading : IsFileExists ? LocalMultimediaEntityStatus.Offline : LocalMultimediaEntityStatus.Online; }
            set { downloading = value == LocalMultimediaEntityStatus.Downloading; }
        }

        public string FileName
        {
            get { return Entity != null ? Entity.Name : File.Name; }
        }

        /// <summary>
        /// The file's date on the device; today for a file not downloaded yet.
        /// </summary>
        public DateTime CreationDate
        {
            get { return IsFileExists ? DateTimeOffset.FromUnixTimeMilliseconds(File.LastModified()).LocalDateTime : DateTime.Today; }
        }

        /// <summary>
        /// Downloads the file from the server's Url into the media folder. A failure is logged and
        /// leaves the item online.
        /// </summary>
        public async Task DownloadMedia()
        {
            try
            {
                using (WebResponse response = await WebRequest.Create(Entity.Url).GetResponseAsync())
                using (System.IO.Stream stream = response.GetResponseStream(), file = System.IO.File.Create(File.Path))
                {
                    await stream.CopyToAsync(file);
                }
            }
            catch (Exception e)
            {
                ApplicationLogging.LogError("MultimediaItemEntity :: DownloadMedia " + FileName, e);
            }
            finally
            {
                downloading = false;
            }
        }
    }
}
