/*
 * Data for one line of a conversation: its type, id, message and award, the emitter, and the
 * resource paths and sprites of both speakers, filled from JSON and finished by init.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class Dialog
	{
		private string _type;
		private string _urlReceptor;
		private string _message;
		private string _urlEmisor;
		private string _award;
		private string _idDialog;
		private Sprite _spriteEmisor;
		private Sprite _spriteReceptor;
		private Emisor _componentEmisor;
		private GameObject _objectEmisor;
		private GameObject _objectReceptor;

		public string award
		{
			get
			{
				return _award;
			}

			set
			{
				_award = value;
			}
		}

		public string idDialog
		{
			get
			{
				return _idDialog;
			}

			set
			{
				_idDialog = value;
			}
		}

		public Emisor componentEmisor
		{
			get
			{
				return _componentEmisor;
			}
		}

		public string message
		{
			get
			{
				return _message;
			}

			set
			{
				_message = value;
			}
		}

		public string type
		{
			get
			{
				return _type;
			}

			set
			{
				_type = value;
			}
		}

		public string urlEmisor
		{
			get
			{
				return _urlEmisor;
			}

			set
			{
				_urlEmisor = value;
			}
		}

		public string urlReceptor
		{
			get
			{
				return _urlReceptor;
			}

			set
			{
				_urlReceptor = value;
			}
		}

		/// <summary>
		/// Returns the sprite loaded from urlEmisor in init, or null.
		/// </summary>
		public Sprite objectEmisor
		{
			get
			{
				return _spriteEmisor;
			}
		}

		public Sprite objectReceptor
		{
			get
			{
				return _spriteReceptor;
			}
		}

		/// <summary>
		/// urlReceptor must be set before this call, since the receptor sprite is loaded from it
		/// here; Resources.Load gives null for a missing path, and the as cast gives null for a
		/// non-sprite.
		/// </summary>
		public void init(Emisor emisor)
		{
			_componentEmisor = emisor;
			_urlEmisor = emisor.urlEmisor;
			_spriteEmisor = Resources.Load(_urlEmisor) as Sprite;
			_spriteReceptor = Resources.Load(_urlReceptor) as Sprite;
		}
	}
}
