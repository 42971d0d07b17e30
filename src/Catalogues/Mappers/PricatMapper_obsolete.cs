/*
 * Turns a flat DataTable, with one row per catalogue line, into a Document object tree. The
 * header, body, references and parties are filled from the first row only, while each row, the
 * first one included, yields one Line. The document number comes from CatalogueHelper, which
 * queries the catalogue log unless the run is a test. Columns are read by fixed names, so a
 * missing column or a numeric cell that cannot be converted stops the mapping with an exception.
 */
using System.Data;
using ValsaTor.Catalogues.Helpers;
using ValsaTor.Catalogues.Models;

namespace ValsaTor.Catalogues.Mappers;

public class PricatMapper_obsolete
{
    public DataTable InDocument { get; set; }
    public Document OutDocument { get; set; }

    /// <summary>
    /// Only stores the table. Nothing is read until DoMapping runs.
    /// </summary>
    public PricatMapper_obsolete(DataTable indoc)
    {
        this.InDocument = indoc;
    }

    /// <summary>
    /// Builds a new Document on each call. Test mode is on only when the argument equals "test"
    /// exactly, case included.
    /// </summary>
    public Document DoMapping(string test)
    {
        var isTest = false;
        
        if (test == "test") isTest = true;
        
        var outDoc = new Document();

        // With no rows, the returned Document has no header or body assigned.
        if (this.InDocument.Rows.Count > 0)
        {
            var row = this.InDocument.Rows[0];


            var header = new Header();
            outDoc.Header = header;

            // The sender ID is converted to a double, so a non-numeric or null cell throws here.
            // Party 2 below reads the same column as text.
            header.SenderEndpointID = new SenderEndpointID
            {
                Qualifier = row["Header_Sender Qualifier"].ToString(),
                Text = Convert.ToDouble(row["Header_Sender ID"])
            };

            header.ReceiverEndpointID = new ReceiverEndpointID
            {
                Qualifier = row["Header_Receiver Qualifier"].ToString(),
                Text = row["Header_Receiver ID"].ToString()
            };

            header.CreatedDate = row["Header_Interchange date"].ToString();
            header.CreatedTime = row["Header_Interchange time"].ToString();
            // The only database access in the mapping. A test run gets 0 without a query;
            // otherwise the number is one past the logged maximum for this debtor and document id.
            header.EDIRefNo = CatalogueHelper.GetDocuemntNumber(row["DEBREF"].ToString(), row["DOCID"].ToString(), isTest);
            header.Test = isTest;
            header.AcknowledgementRequest = "No";
            header.MailBounce = false;


            var body = new Body();
            outDoc.Body = body;

            body.DocumentType = row["Body_Document type"].ToString();
            body.DocumentNo = header.EDIRefNo;
            // Points at the previous catalogue: document 6 references 5. In test mode, 0 gives -1.
            body.ReferencedCatalogueNo = body.DocumentNo - 1;
            body.DocumentDate = row["Body_Document date"].ToString();
            body.StartDateCatalogue = row["Body_StartDateCatalogue"].ToString();
            body.EndDateCatalogue = row["Body_EndDateCatalogue"].ToString();
            body.CurrencyCode = row["Body_Currency code"].ToString();
            body.SeasonText = row["KATALOGNAVN"].ToString();
            body.CatalogueFunctionCode = Convert.ToInt32(row["Body_/Document/Body/CatalogueFunctionCode"]);



            // Two header references are always added, even when their cells are empty.
            var references = new References();

            var ref1 = new Ref
            {
                Type = row["References_Reference type"].ToString(),
                Reference = row["References_Reference"].ToString()
            };

            var ref2 = new Ref
            {
                Type = row["References_Reference type2"].ToString(),
                Reference = row["References_Reference2"].ToString()
            };

            references.Ref = new List<Ref>();

            references.Ref.Add(ref1);
            references.Ref.Add(ref2);
            body.References = references;



            var parties = new Parties();
            parties.Party = new List<Party>();
            body.Parties = parties;

            // Party 1 is the receiver: its name comes from the receiver-name column and its VAT
            // number from the receiver ID.
            var party1 = new Party
            {
                Type = row["Parties1_Party type"].ToString(),
                No = row["Parties1_Party number"].ToString(),
                Name = row["RECIEVERNAME"].ToString(),
                VATRegNo = row["Header_Receiver ID"].ToString()
            };

            // Party 2 is the sender. It has a fixed name, and the sender ID is kept as the
            // original text.
            var party2 = new Party
            {
                Type = row["Parties2_Party type"].ToString(),
                No = row["Parties2_Party number"].ToString(),
                Name = "Northwind Supplies",
                VATRegNo = row["Header_Sender ID"].ToString()
            };

            parties.Party.Add(party1);
            parties.Party.Add(party2);

            //Lines
            var lines = new Lines();
            lines.Line = new List<Line>();
            body.Lines = lines;
            // Running line counter. It starts at 1 and is advanced at the end of each row.
            var i = 1;

            // Read once from the first row, so the line-number override below applies to every
            // line or to none.
            var debRef = row["debref"].ToString();
            var dataset = row["Dataset"].ToString();


            foreach (DataRow dr in this.InDocument.Rows)
            {
                var line = new Line();
                lines.Line.Add(line);

                // Lines are numbered 1, 2, 3 in row order. For one specific debtor reference and
                // dataset pair, the line number is replaced by the supplier item number instead.
                line.LineNo = i.ToString();

                //Ugly hack
                if (debRef == "9999116" && dataset == "NOK")
                    line.LineNo = dr["Line supplier item number"].ToString();

                // All three dimensions are labelled CM and copied as text, with no unit
                // conversion.
                line.Width = new Width
                {
                    Unitofmeasure = "CM",
                    Text = dr["Line_Product width"].ToString()
                };

                line.Height = new Height
                {
                    Unitofmeasure = "CM",
                    Text = dr["Line_Product height"].ToString()
                };

                line.Depth = new Depth
                {
                    Unitofmeasure = "CM",
                    Text = dr["Line_Product depth"].ToString()
                };

                // Net content is fixed at 1 with an empty unit on every line.
                line.NetContent = new NetContent
                {
                    Unitofmeasure = "",
                    Text = 1
                };

                line.ItemNo = dr["Line supplier item number"].ToString();
                line.Description = dr["Line description"].ToString();
                line.Description2 = dr["Line description 2"].ToString();
                line.GrossWeight = dr["Line gross weight"].ToString();
                line.NetWeight = dr["Line net weight"].ToString();
                line.ProductCategory = dr["Line article group"].ToString();


                var quantities = new Quantities();
                var qtyGroup = new QuantityGroup();
                quantities.QuantityGroup = qtyGroup;
                qtyGroup.Type = dr["QuantityGroup_Line quantity type"].ToString();
                // This and the numeric conversions that follow throw on null cells or unparsable
                // text. Strings are parsed with the current culture.
                qtyGroup.Quantity = Convert.ToDouble(dr["QuantityGroup_Line quantity"]);
                qtyGroup.UnitOfMeasure = dr["QuantityGroup_Line unit of measure"].ToString();
                line.Quantities = quantities;


                line.MinimumQuantity = Convert.ToInt32(dr["Line minimum quantity"]);
                line.UnitofMeasure = dr["Line unit of measure"].ToString();
                line.UnitPrice = Convert.ToDouble(dr["Line unit price"]);
                line.BrandCode = dr["Line brand code"].ToString();
                line.BrandName = dr["Line brand name"].ToString();
                line.RetailPrice = Convert.ToDouble(dr["Line retail price"]);
                line.CountryOfOrigin = dr["Line country of origin"].ToString();
                line.DelPriority = dr["OVARER"].ToString();


                var taxSubtotals = new TaxSubtotals();
                var taxSubtotal = new TaxSubtotal();
                taxSubtotals.TaxSubtotal = taxSubtotal;

                // The tax category ID and scheme are fixed; only the percent varies per row.
                taxSubtotal.TaxCategory = new TaxCategory
                {
                    ID = "S",
                    Percent = Convert.ToDouble(dr["TaxSubtotals_Line tax percent"]),
                    TaxScheme = new TaxScheme
                    {
                        ID = "VAT"
                    }
                };

                line.TaxSubtotals = taxSubtotals;


                // Each line gets its own single reference, separate from the two header
                // references.
                var references_ = new References();
                references_.Ref = new List<Ref>();
                references_.Ref.Add(new Ref
                {
                    Type = dr["Line_Reference type"].ToString(),
                    Reference = dr["Line_Reference_Reference"].ToString()
                });

                line.References = references_;

                // The tariff number is always blank, and the orderable flag is a literal string.
                line.TariffNo = "";
                line.Classification = new Classification
                {
                    Text = dr["Goods Classification_Code for goods classification"].ToString(),
                    Type = dr["Goods Classification_Classification code"].ToString()
                };

                line.isOrderableUnit = "true";


                // Two package-mark groups, each holding one environment text typed as xsd:string.
                var packageMarks = new PackageMarks();
                packageMarks.PackageMarksGroup = [];
                var environment1Group = new PackageMarksGroup();

                var environment1 = new ValsaTor.Catalogues.Models.Environment();
                environment1.Type = "xsd:string";
                environment1.Text = dr["PackageMarks1_Packaging mark environment"].ToString();
                environment1Group.Environment = environment1;

                var environment2Group = new PackageMarksGroup();
                var environment2 = new ValsaTor.Catalogues.Models.Environment();
                environment2.Type = "xsd:string";
                environment2.Text = dr["PackageMarks2_Packaging mark environment"].ToString();
                environment2Group.Environment = environment2;

                
                packageMarks.PackageMarksGroup.Add(environment1Group);
                packageMarks.PackageMarksGroup.Add(environment2Group);
                line.PackageMarks = packageMarks;

                // Both media URLs go into one MediaData. The first keeps an empty name, and the
                // second is named from the item number, so item A100 gives A100_1.jpg.
                var mediaData1 = new MediaData();
                mediaData1.URL = [];
                mediaData1.URL.Add(new URL
                {
                    Type = dr["MediaData1_Media data URL type"].ToString(),
                    Format = dr["MediaData1_Media data URL file extensien"].ToString(),
                    Text = dr["MediaData1_Media data URL file name"].ToString(),
                    Name = "",
                });

                mediaData1.URL.Add(new URL
                {
                    Type = dr["MediaData2_Media data URL type"].ToString(),
                    Format = dr["MediaData2_Media data URL file extensien"].ToString(),
                    Text = dr["MediaData2_Media data URL file name"].ToString(),
                    Name = line.ItemNo + "_1.jpg",
                });


                line.MediaData = mediaData1;


                // The counter advances even when the override replaced the line number, so the
                // default numbering always follows row position.
                i++;
            }
        }

        return outDoc;
    }
}
