/*
 * An address type copies EDI address data, keeps the tax ID as its symbol, and converts back to
 * EDI data or to a system address.
 */
using zenrilor.PreEncjeERP;

namespace zensatia
{
	public class AddressDataExt : erpLinker_EDI_XML.AddressData
	{
		public string Symbol { get; set; }

		public AddressDataExt()
		{
		}

		public AddressDataExt(erpLinker_EDI_XML.AddressData addressData)
		{
			base.City = addressData.City;
			base.CompanyName = addressData.CompanyName;
			base.Country = addressData.Country;
			base.Email = addressData.Email;
			base.FirstName = addressData.FirstName;
			base.LastName = addressData.LastName;
			base.Phone = addressData.Phone;
			base.PostCode = addressData.PostCode;
			base.Region = addressData.Region;
			base.Street = addressData.Street;
			base.StreetNumber = addressData.StreetNumber;
			// The tax ID also serves as the symbol.
			Symbol = addressData.TaxID;
			base.TaxID = addressData.TaxID;
		}

		public erpLinker_EDI_XML.AddressData GetAsAddressData()
		{
			// Symbol is not part of the copy, so it is lost.
			return new erpLinker_EDI_XML.AddressData
			{
				City = base.City,
				CompanyName = base.CompanyName,
				Country = base.Country,
				Email = base.Email,
				FirstName = base.FirstName,
				LastName = base.LastName,
				Phone = base.Phone,
				PostCode = base.PostCode,
				Region = base.Region,
				Street = base.Street,
				StreetNumber = base.StreetNumber,
				TaxID = base.TaxID
			};
		}

		public PreAdres GetAsPreAdres()
		{
			PreAdres preAdres = new PreAdres
			{
				Kod = base.PostCode,
				Miasto = base.City,
				Panstwo = base.Country,
				Telefon = base.Phone,
				Ulica = base.Street
			};
			if (!string.IsNullOrWhiteSpace(base.CompanyName))
			{
				preAdres.Nazwa = base.CompanyName;
			}
			else
			{
				// With FirstName "A" and LastName null, the result is "A".
				preAdres.Nazwa = (base.FirstName + " " + base.LastName)?.Trim();
			}
			if (!string.IsNullOrWhiteSpace(base.StreetNumber))
			{
				// The number is joined with a space. When Street is null, the result is " 12".
				preAdres.Ulica = preAdres.Ulica + " " + base.StreetNumber;
			}
			return preAdres;
		}
	}
}
