/*
 * Static file helpers: writeFile replaces a file's whole content, and AddLineToTxt appends the
 * text plus the platform newline, creating the file if it is missing.
 */
using UnityEngine;

public class WriteIntoTxt{


	static bool loaded = false;

	public WriteIntoTxt(){	}

	public static void writeFile(string content, string fileName){
		System.IO.File.WriteAllText(fileName, content);
	}
	public static void AddLineToTxt(string content, string fileName){
		System.IO.File.AppendAllText(fileName, content + System.Environment.NewLine);
	}

}
