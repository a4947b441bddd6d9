/*
 * This attribute can be placed only on classes, and it stores one model Type, which can never be
 * null when it is set through the constructor.
 */
using System;

namespace zenteNix.ViewModels
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ModelGroupAttribute : Attribute
    {
        public Type ModelType
        {
            get;
            set;
        }

        public ModelGroupAttribute(Type modelType)
        {
            // The constructor rejects null, but the public setter can still assign null
            // afterwards.
            if (modelType == null)
                throw new ArgumentNullException(nameof(modelType));

            this.ModelType = modelType;
        }
    }
}
