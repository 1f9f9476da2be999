/*
 * Keys call headers by their runtime type, so adding a second header of the same concrete type is
 * rejected, as is a null header.
 */
namespace Brironix.ServiceModel.Headers
{
    using System;
    using System.Collections.ObjectModel;

    internal class HeaderCollection : KeyedCollection<Type, ICallHeader>
    {
        protected override Type GetKeyForItem(ICallHeader item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            return item.GetType();
        }
    }
}
