/*
 * Passes each call on unchanged to the PerformanceTargetRepository given at construction. It adds
 * no checks, caching or conversion of its own, so every result and exception comes from the
 * repository.
 */
using System.Collections.Generic;
using GARTATRO.DAL;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
    /// <summary>The performance scanning targets.</summary>
    public class PerformanceTargetController
    {
        /// <summary>
        /// Set once in the constructor and never replaced, so one controller always works against
        /// the same repository.
        /// </summary>
        private readonly PerformanceTargetRepository _performanceTargetRepository;

        public PerformanceTargetController(PerformanceTargetRepository performanceTargetRepository)
        {
            _performanceTargetRepository = performanceTargetRepository;
        }

        public List<PerformanceTarget> GetPerformanceTargets()
        {
            return _performanceTargetRepository.GetPerformanceTargets();
        }

        public PerformanceTarget GetPerformanceTarget(int id)
        {
            return _performanceTargetRepository.GetPerformanceTarget(id);
        }

        /// <summary>Stores the target and gives it its new Id.</summary>
        public void AddPerformanceTarget(PerformanceTarget performanceTarget)
        {
            _performanceTargetRepository.AddPerformanceTarget(performanceTarget);
        }

        public void UpdatePerformanceTarget(PerformanceTarget performanceTarget)
        {
            _performanceTargetRepository.UpdatePerformanceTarget(performanceTarget);
        }

        public void RemovePerformanceTarget(int id)
        {
            _performanceTargetRepository.RemovePerformanceTarget(id);
        }

        /// <summary>
        /// The enabled value is passed through as given; this method does not read the current
        /// state and flip it.
        /// </summary>
        public void TogglePerformanceTarget(int id, bool enabled)
        {
            _performanceTargetRepository.TogglePerformanceTarget(id, enabled);
        }

        public void UpdatePerformanceTargetName(int id, string name)
        {
            _performanceTargetRepository.UpdatePerformanceTargetName(id, name);
        }
    }
}
