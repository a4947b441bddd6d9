/*
 * Attribute that carries a Type, given at construction and read-only afterwards, for code that
 * inspects it.
 */
using System;

namespace zenteNix.Models
{
    public class ViewModelDeleteAttribute : Attribute
        {
            public Type ViewModelType { get; private set; }

            public ViewModelDeleteAttribute(Type viewModelType)
            {
                this.ViewModelType = viewModelType;
            }
        }
}
