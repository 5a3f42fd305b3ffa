/*
 * Base entity whose constructor gives every new instance a fresh random Guid Id.
 */
using System;

namespace Ralvorix.Echo.Server.Domain.Model
{
    public class EntityBase
    {
        public EntityBase()
        {
            Id = Guid.NewGuid();
        }

        public Guid Id { get; set; }
    }
}
