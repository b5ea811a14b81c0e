/*
 * Process-wide store that maps ConstValues keys to boxed values in one static dictionary. Typed
 * getters fall back to a default value when a key is absent.
 */
using System.Collections.Generic;
using UnityEngine;
using LorriFen.Galdano;

public class GlobalValues {
   static Dictionary< ConstValues, System.Object > data = new Dictionary< ConstValues, System.Object>();

	public GlobalValues() {
	}

   public static void set( ConstValues key, System.Object value ) {
		if( data.ContainsKey( key ) ) {
			data[ key ] = value;
		}else {
			data.Add( key, value );
		}
   }

   public static System.Object get( ConstValues key ) {
		if( data.ContainsKey( key ) ) {
		   return data[ key ];
		}
		return null;
   }

   public static int getInt( ConstValues key ) {
		if( data.ContainsKey( key ) ) {
		   // A stored value of another type throws InvalidCastException, while a missing key gives
		   // -1.
		   return (int) data[ key ];
		}
		return -1;
   }

	/// <summary>
	/// Obtiene un valor booleano por constantes, <returns>false</returns> si la key no existe
	/// </summary>
   public static bool getBool( ConstValues key ) {
		if( data.ContainsKey( key ) ) {
			return (bool) data[ key ];
		}
		return false;
   }

   public static string getString(ConstValues key ) {
		if( data.ContainsKey( key ) ) {
			if (data[ key ] == null ) {
				return string.Empty;
			}
		   // Surrounding double quotes are trimmed, so a stored value of "Town1" with its quotes
		   // comes back as Town1.
		   return data[ key ].ToString().Trim( new char[]{ '\"' } );
		}
		return string.Empty;
   }

   public static bool exist(ConstValues key) {
		return data.ContainsKey( key );
   }
}
