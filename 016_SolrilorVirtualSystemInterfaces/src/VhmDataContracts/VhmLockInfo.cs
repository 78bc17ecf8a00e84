/*
 * Data contract for a lock's state and its MD5 password value, as returned by GetLockInfo and sent
 * through LockChanged.
 */
using System.Runtime.Serialization;

namespace Solrilor.VirtualSystem.Interfaces.VhmDataContracts
{
	[DataContract]
	public class VhmLockInfo
	{
		[DataMember]
		public bool HasLock;
		[DataMember]
		public bool IsLocked;
		[DataMember]
		public string MD5Password;

		public VhmLockInfo()
		{
		}

		/// <summary>
		/// The constructor takes isLocked before hasLock, the reverse of the field order.
		/// </summary>
		public VhmLockInfo(bool isLocked, bool hasLock, string md5Password)
		{
			IsLocked = isLocked;
			HasLock = hasLock;
			MD5Password = md5Password;
		}
	}
}
