/*
 * Describes one field of a model. Equality and hashing use only Name and Model, so two entries
 * that differ just in Alias count as the same in sets and dictionaries.
 */
using System;

namespace zenteNix.Models
{
    public class ModelFieldInfo
    {
        public string Name { get; set; }

        public string Model { get; set; }
        
        public string Alias { get; set; }

        string ID { get { return this.Name + "." + this.Model; } }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is ModelFieldInfo)
            {
                ModelFieldInfo p = (ModelFieldInfo)obj;
                return p.ID == this.ID;
            }
            return base.Equals(obj);
        }
    }
}
