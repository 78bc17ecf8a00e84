/*
 * WCF service contract for a lock with a password: take, query, release or force-remove it, read
 * its state and set its password. Every member is an operation.
 */
using System.ServiceModel;
using Solrilor.VirtualSystem.Interfaces.VhmDataContracts;

namespace Solrilor.VirtualSystem.Interfaces
{
	[ServiceContract]
	public interface ILockManager
	{
		[OperationContract]
		void Lock();

		[OperationContract]
		bool HasLock();

		[OperationContract]
		void Unlock();

		[OperationContract]
		void RemoveLock(string password);

		[OperationContract]
		VhmLockInfo GetLockInfo();

		[OperationContract]
		void SetPassword(string password);
	}
}
