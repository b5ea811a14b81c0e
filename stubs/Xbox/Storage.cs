// Stand-in for the Xbox One connected-storage plug-in: each blob kept as a file under the persistent data folder, bytes exactly as written; callbacks run before each call returns.
using System;
using System.Collections.Generic;
using System.IO;
using UnityAOT;

namespace Storage
{
	public enum ConnectedStorageStatus { Success, BlobNotFound }

	public class CreateConnectedStorageOp : AsyncOp { }
	public class SubmitDataMapUpdatesAsyncOp : AsyncOp
	{
		public ConnectedStorageStatus Status { get { return Success ? ConnectedStorageStatus.Success : ConnectedStorageStatus.BlobNotFound; } }
	}
	public class GetDataMapViewAsyncOp : AsyncOp { public DataMapView Data { get; internal set; } }

	/// <summary>Blobs to write, by key; the map is the caller's and keeps its entries after a submit.</summary>
	public class DataMap
	{
		internal readonly Dictionary<string, byte[]> Buffers = new Dictionary<string, byte[]>();
		public static DataMap Create() { return new DataMap(); }
		public void AddOrReplaceBuffer(string key, byte[] buffer) { Buffers[key] = (byte[])buffer.Clone(); }
	}

	public class DataMapView
	{
		internal readonly Dictionary<string, byte[]> Buffers = new Dictionary<string, byte[]>();
		public byte[] GetBuffer(string key) { byte[] b; return Buffers.TryGetValue(key, out b) ? (byte[])b.Clone() : null; }
	}

	public class ContainerContext
	{
		public string Name { get; internal set; }
	}

	public class ConnectedStorage : ContainerContext
	{
		const uint NotFound = 0x80070002; // HRESULT for a file that is not there

		public static void CreateAsync(int userId, string containerName, Action<ConnectedStorage, CreateConnectedStorageOp> callback)
		{
			Directory.CreateDirectory(Xbox.StandIn.ContainerPath(userId, containerName));
			callback(new ConnectedStorage { Name = containerName }, new CreateConnectedStorageOp());
		}

		/// <summary>Writes every blob in updates, then deletes the keys in deletes (may be null).</summary>
		public void SubmitUpdatesAsync(DataMap updates, string[] deletes, Action<ContainerContext, SubmitDataMapUpdatesAsyncOp> callback)
		{
			foreach (var kv in updates.Buffers) File.WriteAllBytes(Xbox.StandIn.BlobPath(Name, kv.Key), kv.Value);
			uint result = deletes == null ? 0 : Delete(deletes);
			if (callback != null) callback(this, new SubmitDataMapUpdatesAsyncOp { Result = result });
		}

		/// <summary>Reads the blobs; the op fails (no view) if one is missing.</summary>
		public void GetAsync(string[] keys, Action<ContainerContext, GetDataMapViewAsyncOp, DataMapView> callback)
		{
			var view = new DataMapView();
			uint result = 0;
			foreach (string key in keys)
			{
				string path = Xbox.StandIn.BlobPath(Name, key);
				if (File.Exists(path)) view.Buffers[key] = File.ReadAllBytes(path); else result = NotFound;
			}
			var op = new GetDataMapViewAsyncOp { Result = result, Data = result == 0 ? view : null };
			callback(this, op, op.Data);
		}

		/// <summary>Deletes the blobs; the op fails if one was not there.</summary>
		public void DeleteAsync(string[] keys, Action<ContainerContext, SubmitDataMapUpdatesAsyncOp> callback)
		{
			uint result = Delete(keys);
			if (callback != null) callback(this, new SubmitDataMapUpdatesAsyncOp { Result = result });
		}

		uint Delete(string[] keys)
		{
			uint result = 0;
			foreach (string key in keys)
			{
				string path = Xbox.StandIn.BlobPath(Name, key);
				if (File.Exists(path)) File.Delete(path); else result = NotFound;
			}
			return result;
		}
	}
}
