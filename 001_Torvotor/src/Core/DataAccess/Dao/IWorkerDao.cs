/*
 * Declares reading the workers that match a caller-supplied condition with parameters, and
 * updating one worker.
 */
using System.Collections.Generic;
using System.Data;
using Torvotor.Core.DataAccess.Model;
using Torvotor.Core.DataAccess.Parameter;

namespace Torvotor.Core.DataAccess.Dao
{
    public interface IWorkerDao
    {
        List<Worker> GetWorkers(string condition, SQLParameters parameters, IDbConnection connection);
        int Update(Worker worker, IDbConnection connection);
    }
}
