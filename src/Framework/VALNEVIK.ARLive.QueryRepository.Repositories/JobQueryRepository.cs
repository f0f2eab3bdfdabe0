/*
 * Reads jobs as projections by id: either all of them, or the requested ones together with every
 * ancestor reached through their parent links.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class JobQueryRepository
    {
        public IDictionary<int, IJobProjection> GetByIdsWithParents(IExecutionContext executionContext, int[] ids)
        {
            // Loads the whole job table once, so each parent step is a dictionary lookup rather
            // than a query.
            var jobs = executionContext.Connection.Table<JobEntity>().ToDictionary(j => j.RecordId);
            var result = new Dictionary<int, IJobProjection>();
            foreach (var id in ids)
            {
                var current = jobs.TryGetValue(id, out var job) ? job : null;
                // The walk stops at a job already collected, so shared ancestors are walked once
                // and a parent cycle cannot loop forever. Example: ids {3, 4}, where 4's parent is
                // 3 and 3's parent is 1, give {3, 1, 4}, and the walk from 4 halts at 3.
                while (current != null && !result.ContainsKey(current.RecordId))
                {
                    result[current.RecordId] = current;
                    // A parent id that is not in the table ends the chain without error.
                    current = current.ParentJobId.HasValue && jobs.TryGetValue(current.ParentJobId.Value, out var parent) ? parent : null;
                }
            }

            return result;
        }

        public IDictionary<int, IJobProjection> GetAllJobs(IExecutionContext executionContext)
        {
            return executionContext.Connection.Table<JobEntity>().ToDictionary(j => j.RecordId, j => (IJobProjection)j);
        }
    }
}
