/*
 * Holds several BaseModel instances as one model, keyed by the short name of each instance's type.
 * The generic subclasses fill that dictionary through their constructor chain. Each level creates
 * one instance of its newest type parameter, so a five-type group builds TModel1 through TModel5
 * in that order. Derived properties can forward to a member through SetSubModelValue and
 * GetSubModelValue, and RejectChanges and EndInit pass on to the members.
 */
using zenteNix.Models;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using zenteNix.Controllers;

namespace zenteNix.ModelGroups
{
    public abstract class BaseModelGroup : BaseModel
    {
        /// <summary>
        /// Keys are Type.Name without the namespace, so two member types with the same short name
        /// would share one slot.
        /// </summary>
        Dictionary<string, BaseModel> _SubModels;

        public BaseModelGroup()
        {
            _SubModels = new Dictionary<string, BaseModel>();
        }

        public Dictionary<string, BaseModel> SubModels
        {
            get { return _SubModels; }
        }

        /// <summary>
        /// Rejects the group's own changes first, then those of every member.
        /// </summary>
        public override void RejectChanges()
        {
            base.RejectChanges();
            foreach (BaseModel model in SubModels.Values)
            {
                model.RejectChanges();
            }
        }

        /// <summary>
        /// Indexer assignment replaces an entry instead of throwing, so repeating a type parameter
        /// leaves one fresh instance under that name.
        /// </summary>
        protected void CreateSubModelInstance<TModel>() where TModel : BaseModel, new()
        {
            _SubModels[typeof(TModel).Name] = new TModel();
        }

        public T GetSubModel<T>() where T : BaseModel
        {
            return (T)GetSubModel(typeof(T).Name);
        }

        /// <summary>
        /// Throws KeyNotFoundException when no member was created under typeName.
        /// </summary>
        public BaseModel GetSubModel(string typeName)
        {
            return _SubModels[typeName];
        }

        /// <summary>
        /// CallerMemberName fills propertyName with the calling property's name. For example, a
        /// group property named Price that calls this writes Price on the member of type T.
        /// </summary>
        public void SetSubModelValue<T>(object value, [CallerMemberName] string propertyName = null) 
        {
            _SubModels[typeof(T).Name].SetValue(value, propertyName);
        }

        public dynamic GetSubModelValue<T>([CallerMemberName] string propertyName = null) 
        {
            return _SubModels[typeof(T).Name].GetValue(propertyName);
        }

        /// <summary>
        /// Only members whose GUID is not Guid.Empty are finished, and the group reports true in
        /// every case.
        /// </summary>
        public override bool EndInit()
        {
            foreach (BaseModel model in _SubModels.Values)
            {
                if (model.GUID != Guid.Empty)
                {
                    model.EndInit();
                }
            }
            return true;
        }
    }

    public abstract class BaseModelGroup<TModel1, TModel2> : BaseModelGroup
        where TModel1 : BaseModel, new()
        where TModel2 : BaseModel, new()
    {
        public BaseModelGroup() : base()
        {
            CreateSubModelInstance<TModel1>();
            CreateSubModelInstance<TModel2>();
        }
    }

    public abstract class BaseModelGroup<TModel1, TModel2, TModel3> : BaseModelGroup<TModel1, TModel2>
        where TModel1 : BaseModel, new()
        where TModel2 : BaseModel, new()
        where TModel3 : BaseModel, new()
    {
        public BaseModelGroup() : base()
        {
            CreateSubModelInstance<TModel3>();
        }
    }

    public abstract class BaseModelGroup<TModel1, TModel2, TModel3, TModel4> : BaseModelGroup<TModel1, TModel2, TModel3>
        where TModel1 : BaseModel, new()
        where TModel2 : BaseModel, new()
        where TModel3 : BaseModel, new()
        where TModel4 : BaseModel, new()
    {
        public BaseModelGroup() : base()
        {
            CreateSubModelInstance<TModel4>();
        }
    }

    public abstract class BaseModelGroup<TModel1, TModel2, TModel3, TModel4, TModel5> : BaseModelGroup<TModel1, TModel2, TModel3, TModel4>
        where TModel1 : BaseModel, new()
        where TModel2 : BaseModel, new()
        where TModel3 : BaseModel, new()
        where TModel4 : BaseModel, new()
        where TModel5 : BaseModel, new()
    {
        public BaseModelGroup() : base()
        {
            CreateSubModelInstance<TModel5>();
        }
    }
}
