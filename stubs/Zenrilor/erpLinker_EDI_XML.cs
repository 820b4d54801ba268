/*
 * STAND-IN for the maker's EDI XML library (namespace erpLinker_EDI_XML), not served by any registry.
 * Plain data classes of the erpLinker document (address, document, summary, items, types);
 * only the members the program uses. The server client ApiZenrilor lives in this namespace too (ApiZenrilor.cs).
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace erpLinker_EDI_XML
{
    public class AddressData
    {
        public string CompanyName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string TaxID { get; set; }
        public string Street { get; set; }
        public string StreetNumber { get; set; }
        public string PostCode { get; set; }
        public string City { get; set; }
        public string Region { get; set; }
        public string Country { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }

        // Porządkuje dane: bez zbędnych spacji, brakujące pola jako puste teksty
        public void ClearData()
        {
            CompanyName = Czysc(CompanyName);
            FirstName = Czysc(FirstName);
            LastName = Czysc(LastName);
            TaxID = Czysc(TaxID);
            Street = Czysc(Street);
            StreetNumber = Czysc(StreetNumber);
            PostCode = Czysc(PostCode);
            City = Czysc(City);
            Region = Czysc(Region);
            Country = Czysc(Country);
            Email = Czysc(Email);
            Phone = Czysc(Phone);
        }

        // Czy adres nie zawiera żadnych danych
        public bool IsEmpty()
        {
            return new[] { CompanyName, FirstName, LastName, TaxID, Street, StreetNumber, PostCode, City, Region, Country, Email, Phone }
                .All(string.IsNullOrWhiteSpace);
        }

        private static string Czysc(string tekst)
        {
            return tekst?.Trim() ?? "";
        }
    }

    public class ErpLinkerDocuments
    {
        public List<EDocument> Documents { get; set; } = new List<EDocument>();
    }

    public class EDocument
    {
        public EDocumentType? Type { get; set; }
        public int Number { get; set; }
        public string NumberFull { get; set; }
        public string NumberExternal { get; set; }
        public string Description { get; set; }
        public string Currency { get; set; }
        public DateTime CreationDateField { get; set; }
        public DateTime? DeliveryDateField { get; set; }
        public string PaymentTypeName { get; set; }
        public DateTime? PaymentDueDateField { get; set; }

        public AddressData Seller { get; set; }
        public AddressData Buyer { get; set; }
        public AddressData DeliveryAddress { get; set; }

        public DocumentSummary Summary { get; set; } = new DocumentSummary();
        public List<DocumentItem> Items { get; set; } = new List<DocumentItem>();
    }

    public class DocumentSummary
    {
        public decimal Subtotal { get; set; }
        public decimal Tax { get; set; }
        public decimal TotalWithTax { get; set; }
    }

    public class DocumentItem
    {
        public EDocumentItemType Type { get; set; }
        public string SKU { get; set; }
        public string EAN { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string PKWiU { get; set; }
        public string CodeCN { get; set; }
        public decimal Quantity { get; set; }
        public string UnitOfMeasure { get; set; }
        public string TaxCode { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal UnitPriceAfterDiscount { get; set; }
        public decimal Amount { get; set; }
        public decimal AmountWithTax { get; set; }
    }

    public enum EDocumentItemType
    {
        Commodity,
        Service
    }

    public enum EDocumentType
    {
        Invoice,
        InvoiceForCashBill,
        InvoiceIncome,
        CashBill,
        SalesOrder,
        PurchaseOrder,
        IssueReleaseOrder,
        ReceiptGoodsOrder
    }
}
