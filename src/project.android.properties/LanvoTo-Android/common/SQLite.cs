/*
 * Bit flags for opening an SQLite database, combined with bitwise OR. For example, ReadWrite |
 * Create gives 6.
 */
using System;
using System.Linq.Expressions;

#pragma warning disable 1591 // XML docs

namespace SQLite
{
	[Flags]
	public enum SQLiteOpenFlags {
		ReadOnly = 1, ReadWrite = 2, Create = 4, 
		NoMutex = 0x8000, FullMutex = 0x10000,
		SharedCache = 0x20000, PrivateCache = 0x40000,
		ProtectionComplete = 0x00100000,
		ProtectionCompleteUnlessOpen = 0x00200000,
		ProtectionCompleteUntilFirstUserAuthentication = 0x00300000,
		ProtectionNone = 0x00400000
	}
}
