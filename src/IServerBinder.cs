/*
 * Contract for server database reads, updates and raw WWW requests. Each method returns an
 * IEnumerator to run as a Unity coroutine and reports its result through a callback.
 */
using UnityEngine;
using System;
using System.Collections;

public interface IServerBinder
{
	IEnumerator UpdateDataInDatabase(Hashtable infoHashTable, string version, Action<bool, bool, DateTime?> callback);

	IEnumerator GetDataFromDatabase(Hashtable infoHashTable, Action<bool, Hashtable, string> callback);

	IEnumerator SendRequest(WWW www, Action<string> callBack = null);

	IEnumerator GetAllTableData(Hashtable infoHashTable, Action<bool, Hashtable> callback, int skipRecords = 0);
}
