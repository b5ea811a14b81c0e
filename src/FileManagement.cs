/*
 * Declares an empty class with no fields, methods or behavior.
 */
using UnityEngine;
using UnityEngine.Events;
using LorriFen.Galdano;

public class FileManagement {
	
}
