namespace Ralvorix.Service.Domain.Lec
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Class TriggerSchema.
    /// </summary>
    [ComVisible(false)]
    public class TriggerSchema
    {
        /// <summary> The name </summary>
        public string Name;
        /// <summary> The trigger event </summary>
        public TriggerEvent Event;
        /// <summary> The trigger type </summary>
        public TriggerType Type;
        /// <summary> The trigger body </summary>
        public string Body;
        /// <summary> The table name the trigger belongs to </summary>
        public string Table;
    }
}
