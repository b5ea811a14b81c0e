/*
 * Abstract contract for platform save storage: init, save, load, delete and update are left to
 * subclasses, which share the callback fields and the _isBussy flag declared here. WriteToBuffer
 * and ReadFromBuffer turn a string into bytes and back with BinaryWriter and BinaryReader, so data
 * saved by one is read by the other.
 */
using System;
using System.Net.Sockets;



using System.IO;


using UnityEngine;


public abstract class StorageBase
{
	/// <summary>
	/// Used only as the initial capacity of the stream in WriteToBuffer; the stream still grows
	/// past it.
	/// </summary>
	private const int kSaveDataMaxSize = 5 * 1024 * 1024; // 5Mb
	
	protected bool _useUpdate;


	protected Action<string> onSaved;
	protected Action<string> onLoaded;
	protected Action<string> onLoadedEmpty;
	protected Action<string> onLoadError;
	protected Action<string> onSaveError;

	
	protected Action onDelete;

	protected Action<string> _cbOk;
	protected Action<string> _cbError;
	protected Action<string> _cbExist;
	protected Action _cbInit;


	/// <summary>
	/// Subclasses set this while an asynchronous save or load is pending.
	/// </summary>
	protected bool _isBussy;


	public abstract void init(object user, Action cb, bool useUpdate = false);
	
	
	public abstract void save(string data, string slotName, string fileName, Action<string> cbOk, Action<string> cbError);

	public abstract void load(string slotName, string fileName, Action<string> cbOk, Action<string> cbError);



	public abstract void delete(string slotName, string fileName, Action<string> cbOk);

	public abstract void update();


	protected byte[] WriteToBuffer(string dat)
	{

		Debug.Log("WriteToBuffer");
		
		MemoryStream memoryStream = new MemoryStream(kSaveDataMaxSize);
		BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
		// BinaryWriter writes a 7-bit encoded length prefix and then the UTF-8 bytes, so "hi"
		// becomes 3 bytes: 2, 'h', 'i'. ToArray returns only the written bytes, not the whole
		// capacity.
		binaryWriter.Write(dat);

		return memoryStream.ToArray();
	}
	
	protected void ReadFromBuffer(byte[] buffer, Action<string> callback)
	{

		Debug.Log("-------------> Read Buffer: " + buffer.Length);
	    MemoryStream memoryStream = new MemoryStream (buffer);
	    BinaryReader binaryReader = new BinaryReader (memoryStream);

		Debug.Log("-------------> Read Input: " + memoryStream);
		Debug.Log("-------------> Read Reader: " + binaryReader);
	


		// ReadString expects that length prefix, so the buffer must come from WriteToBuffer; a
		// null callback skips the read.
		if(callback!= null)callback(binaryReader.ReadString());
		
	}
	

}
