/*
 * Keeps a static registry of country-specific functionalities, each identified by a fixed GUID,
 * with lookups by name, abbreviation and a group code. Each public static readonly GUID field
 * below is initialised by calling AddLicense, which files the GUID into up to four shared
 * dictionaries. These map name to GUID, abbreviation to GUID, GUID to group code, and group code
 * to the GUIDs that share it. Static field initializers run in textual order, so the dictionary
 * fields must stay declared above those constants or AddLicense would find them null. Lookups scan
 * the dictionaries and return string.Empty, Guid.Empty or a new empty list when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Erp.License
{
	/// <summary>
	/// Class represents a list of all LicensableCountrySpecificFunctionalities aka CSF's and their GUIDs. When adding
	/// a new CSF a new GUID should be generated and added as a public static readonly GUID field that is set through
	/// AddLicense().
	/// </summary>
	public class LicensableCountrySpecificFunctionality
	{
		/// <summary>
		/// Name to GUID; the key is the exact name string passed to AddLicense.
		/// </summary>
		private static readonly Dictionary<string, Guid> _csfList = new Dictionary<string, Guid>();
		/// <summary>
		/// Abbreviation to GUID, for example "AU" to Australia.
		/// </summary>
		private static readonly Dictionary<string, Guid> _csfAbbreviationList = new Dictionary<string, Guid>();
		/// <summary>
		/// GUID to group code; countries registered without a group hold "".
		/// </summary>
		private static readonly Dictionary<Guid, string> _csfCgcList = new Dictionary<Guid, string>();
		/// <summary>
		/// Group code to its GUIDs in registration order; the "" key collects every country
		/// registered with an empty code.
		/// </summary>
		private static readonly Dictionary<string, List<Guid>> _cgcCsf = new Dictionary<string, List<Guid>>();

		#region Static methods

		/// <summary>
		/// An instance member, yet it returns the shared static dictionary itself, so a change made
		/// through it is seen by every lookup.
		/// </summary>
		public System.Collections.Generic.Dictionary<string, System.Guid> CSFList
		{
			get { return _csfList; }
		}

		public static System.Collections.Generic.Dictionary<string, System.Guid> CSFAbbreviationList
		{
			get { return _csfAbbreviationList; }
		}

		public static System.Collections.Generic.Dictionary<System.Guid, string> CSFCgcList
		{
			get { return _csfCgcList; }
		}

		public static System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<System.Guid>> cgcCsf
		{
			get { return _cgcCsf; }
		}

		/// <summary>
		/// Scans the values linearly; if two names shared a GUID, the first in enumeration order
		/// would win. Unknown GUIDs give string.Empty.
		/// </summary>
		public string GetCSFName(Guid csfID)
		{
			if (!CSFList.Values.Any(csfValues => csfValues == csfID))
			{
				return string.Empty;
			}

			return CSFList.First(csf => csf.Value == csfID).Key;
		}

		/// <summary>
		/// Same scan over abbreviations, for example Australia gives "AU".
		/// </summary>
		public static string GetCSFAbbreviation(Guid csfID)
		{
			if (!CSFAbbreviationList.Values.Any(csfValues => csfValues == csfID))
			{
				return string.Empty;
			}

			return CSFAbbreviationList.First(csf => csf.Value == csfID).Key;
		}

		/// <summary>
		/// Returns "" both for an unknown GUID and for a country registered with an empty code, so
		/// callers cannot tell those cases apart.
		/// </summary>
		public static string GetCgcCodeByCountry(Guid csfCountry)
		{
			if (!CSFCgcList.Keys.Any(csfValues => csfValues == csfCountry))
			{
				return string.Empty;
			}

			return CSFCgcList.First(csf => csf.Key == csfCountry).Value;
		}

		/// <summary>
		/// For example, "ANZ" gives Australia then New_Zealand. The returned list is the one held
		/// in the registry, while an unknown code gets a fresh empty list.
		/// </summary>
		public static List<Guid> GetCountryByCgcCode(string cgcCode)
		{
			if (!cgcCsf.Keys.Any(csfKeys => csfKeys == cgcCode))
			{
				return new List<Guid>();
			}

			return cgcCsf.First(csf => csf.Key == cgcCode).Value;
		}

		/// <summary>
		/// Exact, case-sensitive match on the registered name. For example, "Czech_Republic" finds
		/// its GUID, but the CZ constant "Czech Republic" returns Guid.Empty.
		/// </summary>
		public Guid GetCSFID(string csfName)
		{
			if (!CSFList.Keys.Any(csfKeys => csfKeys == csfName))
			{
				return Guid.Empty;
			}

			return CSFList.First(csf => csf.Key == csfName).Value;
		}

		/// <summary>
		/// Exact match on the abbreviation, for example "NZ" gives New_Zealand.
		/// </summary>
		public Guid GetCSFIDByAbbreviation(string csfAbbreviation)
		{
			if (!CSFAbbreviationList.Keys.Any(key => key == csfAbbreviation))
			{
				return Guid.Empty;
			}

			return CSFAbbreviationList.First(csf => csf.Key == csfAbbreviation).Value;
		}

		#endregion

		#region Constants
		// This should always be in alphabetical country order

		public const string AR = "Argentina";
		/// <summary>
		/// Arguments are registry name, GUID, abbreviation and group code; the empty code files
		/// Argentina into the "" group.
		/// </summary>
		public static readonly Guid Argentina = AddLicense(AR, new Guid("00000003-08D6-49C1-8505-8EA2FD7152CA"), "AR", "");

		public const string AU = "Australia";
		/// <summary>
		/// Shares the "ANZ" group with New_Zealand.
		/// </summary>
		public static readonly Guid Australia = AddLicense(AU, new Guid("00000003-0929-48F6-B560-8E74565F45C2"), "AU", "ANZ");

		public const string BE = "Belgium";
		public static readonly Guid Belgium = AddLicense(BE, new Guid("00000003-6531-4126-A415-66A17AF6C069"), "BE", "");

		public const string BR = "Brazil";
		public static readonly Guid Brazil = AddLicense(BR, new Guid("00000003-FE1D-46C2-BA6B-B609C6DD8B63"), "BR", "");

		public const string CA = "Canada";
		public static readonly Guid Canada = AddLicense(CA, new Guid("00000003-99B8-3662-3DEC-2E4DA9A126CB"), "CA", "");

		public const string CL = "Chile";
		public static readonly Guid Chile = AddLicense(CL, new Guid("00000003-E581-410B-A99F-D7345B117FDC"), "CL", "");

		public const string CN = "China";
		public static readonly Guid China = AddLicense(CN, new Guid("00000003-461B-4DEB-BB03-D14D5BC3599E"), "CN", "");

		public const string CO = "Colombia";
		public static readonly Guid Colombia = AddLicense(CO, new Guid("00000003-8F99-47E5-ADCB-B323B02B0A2B"), "CO", "");

		public const string CZ = "Czech Republic";
		/// <summary>
		/// Registered under the underscored name, so name lookups must use that form rather than
		/// CZ.
		/// </summary>
		public static readonly Guid Czech_Republic = AddLicense("Czech_Republic", new Guid("00000003-9483-4C22-A9F8-708931146911"), "CZ", "");

		public const string DK = "Denmark";
		public static readonly Guid Denmark = AddLicense(DK, new Guid("00000003-E7A2-4C09-9E7C-68D1E5442741"), "DK", "");

		public const string EE = "Estonia";
		public static readonly Guid Estonia = AddLicense(EE, new Guid("00000003-9CB4-49BF-BB3C-25F809376F87"), "EE", "");

		public const string FI = "Finland";
		public static readonly Guid Finland = AddLicense(FI, new Guid("00000003-28DC-423A-B045-62688B92A5C6"), "FI", "");

		public const string FR = "France";
		public static readonly Guid France = AddLicense(FR, new Guid("00000003-FDE5-45C9-BBFE-90CE60EB7547"), "FR", "");

		public const string DE = "Germany";
		public static readonly Guid Germany = AddLicense(DE, new Guid("00000003-31A1-4DB7-8117-CEBF02392F49"), "DE", "");

		public const string GR = "Greece";
		public static readonly Guid Greece = AddLicense(GR, new Guid("00000003-4D62-4D01-97EE-E94E5BB06DA7"), "GR", "");

		public const string IN = "India";
		public static readonly Guid India = AddLicense(IN, new Guid("00000003-6354-43A3-BD4C-F7F5E9387D06"), "IN", "");

		public const string ID = "Indonesia";
		public static readonly Guid Indonesia = AddLicense(ID, new Guid("00000003-10C2-4CD8-AC2D-0930EC241536"), "ID", "");

		public const string IT = "Italy";
		public static readonly Guid Italy = AddLicense(IT, new Guid("00000003-8359-44BF-ADCD-940EAB07C456"), "IT", "");

		public const string JP = "Japan";
		public static readonly Guid Japan = AddLicense(JP, new Guid("00000003-AAF8-4E57-A4A4-7F1F7ED6349A"), "JP", "");

		public const string MY = "Malaysia";
		public static readonly Guid Malaysia = AddLicense(MY, new Guid("00000003-D464-4CDA-B05C-6BCDC43C58AA"), "MY", "");

		public const string MX = "Mexico";
		public static readonly Guid Mexico = AddLicense(MX, new Guid("00000003-15CE-4DA2-94F7-0545CCBD4DCF"), "MX", "");

		public const string NL = "Netherlands";
		public static readonly Guid Netherlands = AddLicense(NL, new Guid("00000003-6DE7-4029-98A7-7F1D38C23817"), "NL", "");

		public const string NZ = "New Zealand";
		/// <summary>
		/// The second "ANZ" member, appended to the list after Australia.
		/// </summary>
		public static readonly Guid New_Zealand = AddLicense("New_Zealand", new Guid("00000003-1DC3-45D8-B72E-6B1463DAD0F5"), "NZ", "ANZ");

		public const string NO = "Norway";
		public static readonly Guid Norway = AddLicense(NO, new Guid("00000003-B16F-4A5A-B9E7-7628AECE1956"), "NO", "");

		public const string PE = "Peru";
		public static readonly Guid Peru = AddLicense(PE, new Guid("00000003-D888-4AC6-A680-F9941609BAA1"), "PE", "");

		public const string PL = "Poland";
		public static readonly Guid Poland = AddLicense(PL, new Guid("00000003-6772-496A-A023-1B8600626E5F"), "PL", "");

		public const string PT = "Portugal";
		public static readonly Guid Portugal = AddLicense(PT, new Guid("00000003-8119-E692-E780-AF4CA9093D89"), "PT", "");

		public const string RO = "Romania";
		public static readonly Guid Romania = AddLicense(RO, new Guid("00000003-59AE-4972-B17D-4A9527CA895E"), "RO", "");

		public const string RU = "Russia";
		public static readonly Guid Russia = AddLicense(RU, new Guid("00000003-E679-473D-88E1-EF0ED628C1A6"), "RU", "");

		public const string SG = "Singapore";
		public static readonly Guid Singapore = AddLicense(SG, new Guid("00000003-7079-4C3D-8B35-3479EC9B731C"), "SG", "");

		public const string KR = "South Korea";
		public static readonly Guid South_Korea = AddLicense("South_Korea", new Guid("00000003-0F05-4770-AC8D-A2F0DA7BD96C"), "KR", "");

		public const string ES = "Spain";
		public static readonly Guid Spain = AddLicense(ES, new Guid("00000003-2749-4DA9-8DCB-76124B1AD5AB"), "ES", "");

		public const string SE = "Sweden";
		public static readonly Guid Sweden = AddLicense(SE, new Guid("00000003-EA12-4733-ADC0-5B9AFCF9C593"), "SE", "");

		public const string CH = "Switzerland";
		public static readonly Guid Switzerland = AddLicense(CH, new Guid("00000003-F3D3-4F5F-9453-335ACEC9B001"), "CH", "");

		public const string TW = "Taiwan";
		public static readonly Guid Taiwan = AddLicense(TW, new Guid("00000003-BA5E-4ED7-93D2-D0BFFF19A829"), "TW", "");

		public const string TH = "Thailand";
		public static readonly Guid Thailand = AddLicense(TH, new Guid("00000003-5DD7-4B4E-A219-37F1D32B3129"), "TH", "");

		public const string TR = "Turkey";
		public static readonly Guid Turkey = AddLicense(TR, new Guid("00000003-707F-4EE0-9473-AAABA2A6FE1E"), "TR", "");

		public const string AE = "United Arab Emirates";
		public static readonly Guid United_Arab_Emirates = AddLicense("United_Arab_Emirates", new Guid("00000003-D04A-7FF5-0950-BC4693DB5362"), "AE", "");

		public const string UK = "United Kingdom";
		public static readonly Guid United_Kingdom = AddLicense("United_Kingdom", new Guid("00000003-C72F-4A82-9E54-8F5C772D3881"), "UK", "");

		public const string US = "United States of America";
		public static readonly Guid United_States_of_America = AddLicense("United_States_of_America", new Guid("00000003-81CA-4C39-95F8-4EEDF6D26487"), "US", "");

		public const string VE = "Venezuela";
		public static readonly Guid Venezuela = AddLicense(VE, new Guid("00000003-24B5-4E57-B0A9-3A134BDABA64"), "VE", "");

		public const string VN = "Vietnam";
		public static readonly Guid Vietnam = AddLicense(VN, new Guid("00000003-4AC6-435C-8F58-4BADBEBC330B"), "VN", "");

		#endregion

		#region Internal methods

		/// <summary>
		/// The string is parsed by the Guid constructor, which throws FormatException if it is
		/// malformed.
		/// </summary>
		protected internal static Guid AddLicense(string name, string id)
			=> AddLicense(name, new Guid(id));

		/// <summary>
		/// Skips the add only when both the name and the GUID are already present. If the name
		/// exists with a different GUID, Dictionary.Add throws ArgumentException, which during
		/// static initialization surfaces as TypeInitializationException.
		/// </summary>
		protected internal static Guid AddLicense(string name, Guid guid)
		{
			if (!_csfList.ContainsKey(name) || !_csfList.ContainsValue(guid))
			{
				_csfList.Add(name, guid);
			}

			return guid;
		}

		/// <summary>
		/// Registers the name first, then the abbreviation, under the same GUID.
		/// </summary>
		protected internal static Guid AddLicense(string name, Guid guid, string abbreviation)
		{
			AddLicense(name, guid);
			AddLicenseAbbreviation(abbreviation, guid);

			return guid;
		}

		/// <summary>
		/// Fills the name, abbreviation and group-code maps in that order, and returns the GUID so
		/// it can initialise a field.
		/// </summary>
		protected internal static Guid AddLicense(string name, Guid guid, string abbreviation, string cgcCode)
		{
			AddLicense(name, guid);
			AddLicenseAbbreviation(abbreviation, guid);
			AddLicenseCgcCode(cgcCode, guid);

			return guid;
		}

		/// <summary>
		/// Same add rule as for names, applied to the abbreviation map.
		/// </summary>
		protected internal static Guid AddLicenseAbbreviation(string abbreviation, Guid guid)
		{
			if (!_csfAbbreviationList.ContainsKey(abbreviation) || !_csfAbbreviationList.ContainsValue(guid))
			{
				_csfAbbreviationList.Add(abbreviation, guid);
			}

			return guid;
		}

		protected internal static Guid AddLicenseCgcCode(string cgcCode, Guid guid)
		{
			// The first code recorded for a GUID is kept; a later code for the same GUID is
			// ignored here.
			if (!_csfCgcList.ContainsKey(guid))
			{
				_csfCgcList.Add(guid, cgcCode);
			}

			// This initial list is overwritten by TryGetValue below.
			var csflist = new List<Guid>();
			var dblguid = false;
			// A GUID already in any group, even under another code, is not added to a group again.
			foreach (var key in _cgcCsf.Keys)
			{
				_cgcCsf.TryGetValue(key, out csflist);
				if (csflist.Contains(guid))
				{
					dblguid = true;
					break;
				}
			}

			if (!dblguid)
			{
				// Appends to the group when its code already exists. This only changes the list,
				// not the dictionary, so enumerating Keys stays valid.
				foreach (var key in _cgcCsf.Keys)
				{
					_cgcCsf.TryGetValue(key, out csflist);
					if (key == cgcCode)
					{
						csflist.Add(guid);
						break;
					}
				}
			}

			// Creates a new group when the code is not yet present. For example, Argentina with ""
			// creates the "" group, and Belgium with "" is later appended by the loop above.
			if (!_cgcCsf.ContainsKey(cgcCode) && !dblguid)
			{
				if (!_cgcCsf.TryGetValue(cgcCode, out csflist))
				{
					csflist = new List<Guid>();
					_cgcCsf.Add(cgcCode, csflist);
					csflist.Add(guid);
				}
			}

			return guid;
		}

		#endregion
	}
}
