using System;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

using Brironix.ServiceModel.Channels;

namespace Ice.Proxy
{
	/// <summary>
	/// The common part of the client's service proxies: every call runs through ImplBase (headers,
	/// BPM call context, retries of failed connections, faults turned into exceptions).
	/// </summary>
	public abstract class ProxyBase<TContract> : ImplBase<TContract>
		where TContract : class
	{
		protected ProxyBase(EndpointAddress address, Binding binding, ClientCredentials credentials, bool useCachedChannel)
			: base(address, binding, credentials, useCachedChannel)
		{
		}

		/// <summary>
		/// One service call: sends it, runs the BPM handlers the reply asks for (calling again
		/// while they ask for one more step), retries a failed connection with a growing wait,
		/// and turns a fault into its exception.
		/// </summary>
		protected TResult Call<TResult>(string methodName, Func<TContract, TResult> call)
		{
			return this.CallOperation(methodName, typeof(TResult).FullName, true, call);
		}

		protected void Call(string methodName, Action<TContract> call)
		{
			this.CallOperation(methodName, "System.Void", true, service =>
			{
				call(service);
				return true;
			});
		}

		/// <summary>
		/// Puts the rows the server sent back in place of those of target, as a call that takes a
		/// DataSet by reference does: rows of the same key are updated in place (so references to
		/// them stay good), rows the server no longer has go, new rows are added.
		/// </summary>
		protected static void Refill(DataSet target, DataSet returned)
		{
			if (target == null || returned == null || ReferenceEquals(target, returned))
			{
				return;
			}

			bool enforce = target.EnforceConstraints;
			target.EnforceConstraints = false;
			foreach (DataTable table in target.Tables)
			{
				var source = returned.Tables[table.TableName];
				if (source == null)
				{
					continue;
				}

				if (table.PrimaryKey.Length == 0)
				{
					table.Clear();
					continue;
				}

				foreach (DataRow row in table.Rows.Cast<DataRow>().ToList())
				{
					var version = row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current;
					var key = table.PrimaryKey.Select(c => row[c, version]).ToArray();
					if (source.Rows.Find(key) != null)
					{
						continue;
					}

					if (row.RowState == DataRowState.Deleted)
					{
						row.AcceptChanges();
					}
					else
					{
						table.Rows.Remove(row);
					}
				}
			}

			target.Merge(returned, false);
			target.EnforceConstraints = enforce;
		}
	}
}
