/*
 * Pools OutlineProperties objects on top of ObjectPoolBase: fresh instances come from
 * CreateNewInstance, GetObject casts what ObjectPool hands out, OnActivate checks type and resets
 * reused objects, and ReleaseObject returns them.
 */
using System;

namespace IxdaLio.DrariRix
{
    public class OutlinePropertiesPool : ObjectPoolBase
    {
        #region Inherited Methods

        protected override object CreateNewInstance()
        {
            return new OutlineProperties();
        }

        public OutlineProperties GetObject()
        {
            // The as-cast yields null rather than throwing if the pool returns another type.
            return (ObjectPool.GetObject()) as OutlineProperties;
        }


        protected override void OnActivate(object obj, bool firstUse)
        {
            if (!(obj is OutlineProperties))
            {
                throw new Exception("Wrong object type. OutlinePropertiesPool supports pooling of OutlineProperties type only.");
            }
            // Only reused objects are reset, so stale local values don't carry over.
            if (!firstUse)
            {
                (obj as OutlineProperties).ClearLocalValue();
            }
        }

        public void ReleaseObject(OutlineProperties obj, bool keepInUse)
        {
            ObjectPool.ReleaseObject(obj, keepInUse);
        }
        #endregion
    }
}
