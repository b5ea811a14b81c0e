/*
 * Runs the handler supplied through setHandler the first time an object tagged Player touches this
 * object, by collision or by trigger.
 */
using System;
using UnityEngine;

namespace LorriFen.Galdano
{
	public class EndOfLevel : MonoBehaviour
	{
		private Action _endOfLevelHandler;
		private bool _executed;

		void OnCollisionEnter2D(Collision2D col)
		{
			executeEndOfLevelFunction(col.gameObject);
		}

		void OnTriggerEnter2D(Collider2D col)
		{
			executeEndOfLevelFunction(col.gameObject);
		}

		void executeEndOfLevelFunction(GameObject obj)
		{
			if(_executed)
			{
				return;
			}
			if(obj.tag == "Player")
			{
				if(_endOfLevelHandler != null)
				{
					// Marked as executed only when a handler exists. A touch before setHandler
					// just logs, and a later touch can still run the handler.
					_executed = true;
					if(_endOfLevelHandler != null)
					{
						_endOfLevelHandler();
					}
					else
					{
						Debug.LogError("No se asigno el action en EndOfLevel");
						return;
					}
				}
				else
				{
					Debug.Log("<color=red>El EndOfLevel no tiene asignada una funcion</color>");
				}
			}
		}

		public void setHandler(Action handler)
		{
			_endOfLevelHandler = handler;
		}
	}
}
