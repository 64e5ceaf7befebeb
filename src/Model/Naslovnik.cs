/*
 * Holds one addressee's identity and contact data as string fields plus a numeric id, and can
 * carry a nested list of further addressees of the same type. ToString flattens the scalar fields
 * into one semicolon-separated line, while the ISerializable member refuses serialization
 * outright.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZENRIVAN.WebPostnoOkence.ActiveX.Model
{
	[Serializable]
	public class Naslovnik : ISerializable
	{
		public Naslovnik() {}

		#region polja


		private int _id;
		private string _naziv = "";
		private string _ulica = "";
		private string _hisnaSt = "";
		private string _stPostnegaPredala = "";
		private string _postnaSt = "";
		private string _kraj = "";
		private string _drzava = "";
		private string _drzavaIso = "";
		private string _identSt = "";
		private string _telSt = "";
		private string _eMail = "";
		/// <summary>
		/// Starts as an empty list, so Naslovnik1 returns a usable list until a caller replaces it,
		/// possibly with null.
		/// </summary>
		private List<Naslovnik> _naslovnik = new List<Naslovnik>();

		#endregion

		#region Public

		public int Id
		{
			get { return _id; }
			set { _id = value; }
		}
		public string Naziv
		{
			get { return _naziv; }
			set { _naziv = value ; }
		}
		public string Ulica
		{
			get { return _ulica; }
			set { _ulica = value; }
		}
		public string HisnaSt
		{
			get { return _hisnaSt; }
			set { _hisnaSt = value; }
		}
		public string StPostnegaPredala
		{
			get { return _stPostnegaPredala; }
			set { _stPostnegaPredala = value; }
		}
		public string PostnaSt
		{
			get { return _postnaSt; }
			set { _postnaSt = value; }
		}
		public string Kraj
		{
			get { return _kraj; }
			set { _kraj = value; }
		}
		public string Drzava
		{
			get { return _drzava; }
			set { _drzava = value; }
		}
		public string DrzavaIso
		{
			get { return _drzavaIso; }
			set { _drzavaIso = value; }
		}
		public string IdentSt
		{
			get { return _identSt; }
			set { _identSt = value; }
		}
		public string TelSt
        {
            get { return _telSt; }
            set { _telSt = value; }
        }
		public string EMail
        {
            get { return _eMail; }
            set { _eMail = value; }
        }

		#endregion

		public List<Naslovnik> Naslovnik1
		{
			get
			{
				return this._naslovnik;
			}
			set
			{
				this._naslovnik = value;
			}
		}

		/// <summary>
		/// Joins the twelve scalar fields in declaration order with semicolons and leaves the child
		/// list out; Id 5 and Naziv "A" with the other fields at their empty defaults give "5;A"
		/// followed by ten semicolons.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10};{11}"
															,_id
															,_naziv
															,_ulica
															,_hisnaSt
															,_stPostnegaPredala
															,_postnaSt
															,_kraj
															,_drzava
															,_drzavaIso
															,_identSt
															,_telSt
															,_eMail);
		}

		#region ISerializable Members

		/// <summary>
		/// Throws on every call, so a formatter that serializes through ISerializable fails for
		/// this type despite the Serializable attribute.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
