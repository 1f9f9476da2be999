/*
 * Reads, updates and deletes a UD01 row by company and five keys, wrapping each contract call in a
 * lambda for the inherited Call. Update and DeleteByID use its void form, which labels the return
 * type System.Void and discards the null result.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Brironix.DMT.Lib.Contracts;

namespace Brironix.DMT.Lib.Proxy
{
    /// <summary>
    /// Client of the application server's UD01 service.
    /// </summary>
    public class UD01Impl : DMTImplBase<UD01SvcContract>
    {
        public UD01Impl(EndpointAddress address, Binding binding, ClientCredentials credentials, bool useCachedChannel)
            : base(address, binding, credentials, useCachedChannel)
        {
        }

        public UD01Row GetByID(string company, string key1, string key2, string key3, string key4, string key5)
        {
            return this.Call("GetByID", "UD01Row", svc => svc.GetByID(company, key1, key2, key3, key4, key5));
        }

        public void Update(UD01Row row)
        {
            this.Call("Update", svc => svc.Update(row));
        }

        /// <summary>
        /// Takes the same company and five keys, in the same order, as GetByID.
        /// </summary>
        public void DeleteByID(string company, string key1, string key2, string key3, string key4, string key5)
        {
            this.Call("DeleteByID", svc => svc.DeleteByID(company, key1, key2, key3, key4, key5));
        }
    }
}
