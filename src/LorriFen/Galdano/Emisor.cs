/*
 * Speaker data for a dialog: its type (especial opens a two-option choice), its portrait name, and
 * the two options it offers.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class Emisor
	{
		public string typeOfEmisor;
		public string urlEmisor;
		private Options _optionNumber1;
		private Options _optionNumber2;

		public Options OptionNumber1
		{
			get
			{
				return _optionNumber1;
			}

			set
			{
				_optionNumber1 = value;
			}
		}


		public Options OptionNumber2
		{
			get
			{
				return _optionNumber2;
			}

			set
			{
				_optionNumber2 = value;
			}
		}
	}
}
