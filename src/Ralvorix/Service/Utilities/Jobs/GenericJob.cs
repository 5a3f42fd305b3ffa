/*
 * Turns a plain delegate into a job whose Execute just invokes the given action. The name-only
 * constructor sets a zero interval, which JobRunner treats as a single immediate run rather than a
 * timed one.
 */
using System;

namespace Ralvorix.Service.Utilities.Jobs
{
    public class GenericJob : JobDefinition
    {
        private readonly Action _action;

        public GenericJob(string name, Action action) : 
            base(TimeSpan.Zero, name)
        {
            _action = action;
        }

        public GenericJob(string name, Action action, TimeSpan interval) : 
            base(interval, name)
        {
            _action = action;
        }

        public override void Execute()
        {
            _action();
        }
    }
}
