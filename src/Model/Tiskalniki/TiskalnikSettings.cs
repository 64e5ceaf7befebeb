using System;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Globalization;
using ZENRIVAN.WebPostnoOkence.ActiveX.Model;

namespace ZENRIVAN.WebPostnoOkence.ActiveX.Model.Tiskalniki
{
	/// <summary>
	/// Type converter, ki napolni seznam XSLT dokumentov za konfiguracijo tiskalnika.
	/// </summary>
	public class TiskalnikEsXsltTypeConverter : System.ComponentModel.StringConverter
	{
		#region Members of StringConverter

		public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool GetStandardValuesExclusive(System.ComponentModel.ITypeDescriptorContext context)
		{
			return false;
		}

		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
		{
			try
			{
				List<string> sez = new List<string>();
				string xsltDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Reporti");
				if (Directory.Exists(xsltDir))
				{
					foreach (string f in Directory.GetFiles(xsltDir))
					{
						if (f.EndsWith("_Html.xslt", true, CultureInfo.CurrentCulture) || f.EndsWith("_Direktni.xslt", true, CultureInfo.CurrentCulture))
						{
							sez.Add(Path.GetFileName(f));
						}
					}
				}
				return new StandardValuesCollection(sez.ToArray());
			}
			catch (Exception)
			{
				return new StandardValuesCollection(new string[] { });
			}
		}

		#endregion


	}

	/// <summary>
	/// Nastavitve izhodnega razreda tiskalnika.
	/// </summary>
	[Serializable]
	public class TiskalnikSettings
	{
		private Margins _absolutniOdmik = new Margins(0, 0, 0, 0);
		/// <summary>
		/// Absolutni razmik od levega in zgornjega roba, ki se tisne na vse formularne
		/// tiskalnike enako.
		/// </summary>
		public Margins AbsolutniOdmik
		{
			get { return _absolutniOdmik; }
			set { _absolutniOdmik = value; }
		}

		private Margins _relativniOdmik = new Margins(0, 0, 0, 0);
		/// <summary>
		/// Relativni razmik, ki ga doda ali zmanjša od zahtevanega absolutnega razmika v dokumentu.
		/// </summary>
		public Margins RelativniOdmik
		{
			get { return _relativniOdmik; }
			set { _relativniOdmik = value; }
		}

		private string _xsltIzhodneSekvence = string.Empty;
		[TypeConverter(typeof(TiskalnikEsXsltTypeConverter))]
		/// <summary>
		/// Seznama XSLT stilnega lista, ki definira prilagoditev izhodnih sekvenc za konkretni tiskalnik.
		/// </summary>
		public string XsltIzhodneSekvence
		{
			get { return _xsltIzhodneSekvence; }
			set { _xsltIzhodneSekvence = value; }
		}

		private RazredTiskalnika _razredTiskalnika = RazredTiskalnika.DPL;
		/// <summary>
		/// Tip zapisa sekvenc, ki jih pošiljamo tiskalniku.
		/// </summary>
		public RazredTiskalnika RazredTiskalnika
		{
			get { return _razredTiskalnika; }
			set { _razredTiskalnika = value; }
		}

	}
}
