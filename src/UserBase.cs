/*
 * Plain holder for a user's numeric id, UID string and display name, exposed as read-write
 * properties.
 */
using UnityEngine;

public class UserBase
{
	protected int _id;
	protected string _nombre;
	protected string _uid;
	public UserBase()
	{
	}

	public string nombre{
		get {
			return  _nombre;
		}
		set {
	    	_nombre = value;
		}
	}

	public int id{
		get {
			return  _id;
		}
		set {
			_id = value;
		}
	}
	public string UID{
		get {
			return  _uid;
		}
		set {
			_uid = value;
		}
	}
}
