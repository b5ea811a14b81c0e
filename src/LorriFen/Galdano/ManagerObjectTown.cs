/*
 * Scene singleton that activates a pickup object by a string id. The first instance to run Awake
 * becomes instance, and any later copy destroys its own GameObject.
 */
using UnityEngine;
using System;

namespace LorriFen.Galdano
{
	public class ManagerObjectTown : MonoBehaviour 
	{
		private static volatile ManagerObjectTown _singleton = null;
		public static ManagerObjectTown instance
		{
			get
			{
				return _singleton;
			}
		}
		private ObjectPruebaTown _componentObject;
		public GameObject _objectCaugth;
		private Action _fuctionDelegate;

		private ManagerObjectTown()
		{
		}

		private void Awake()
		{
			if(_singleton == null)
			{
				_singleton = this;
				_singleton.init();
			}
			else if (this != _singleton)
			{
				Destroy(gameObject);
			}
		}

		public void init()
		{
			// _objectCaugth must be assigned before Awake, since init reads its component.
			_componentObject = _objectCaugth.GetComponent<ObjectPruebaTown>();
		}
		public void setIdObjectTown(string idObject)
		{
			switch (idObject)
			{
				// Only this id is handled; any other id is printed and ignored.
				case "Pluma":
					_objectCaugth.SetActive(true);
					_componentObject.init();
					break;
				default:
					MonoBehaviour.print("id del objeto no valido "+idObject);
					break;
			}
		}
	}
}
