using System;

namespace BriteNo.Events
{
    public abstract class DomainEvent
    {
        /// <summary>
        /// When the event was made, in UTC.
        /// </summary>
        public DateTime OccuredOn { get; } = DateTime.UtcNow;
    }
}
