/*
 * Marks a property for Publisher and gives the form field name used.
 */
using System;

namespace Zalrenix.Extensions.ProSave.Models
{
    internal class PublishAttribute : Attribute
    {
        public PublishAttribute(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }
    }
}
