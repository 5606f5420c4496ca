/*
 * Feeds the parsers hand-written SharePoint replies and checks the objects they return. The
 * replies are context info as Atom XML, ValidateUpdateListItem and AddValidateUpdateItemUsingPath
 * results as collections of ListItemFormUpdateValue, and a search postquery reply as JSON.
 * FormValues and Element build the form-value XML, so each test states only the fields that matter
 * to it.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.Item.Objects;
using Cytefen.Restful.Shenanigans.Information.Search.Result;
using Xunit;

namespace Cytefen.Restful.Shenanigans.Tests
{
    /// <summary>
    /// Replies written as SharePoint sends them (Atom XML by default, JSON where the client asks for it).
    /// </summary>
    public class ResponseParserTests
    {
        /// <summary>
        /// OData data and metadata namespaces bound to the d: and m: prefixes in every XML reply
        /// below.
        /// </summary>
        private const string D = "http://schemas.microsoft.com/ado/2007/08/dataservices";
        private const string M = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";

        [Fact]
        public void ContextInfoGivesUrlsDigestAndAnExpiryFiveMinutesEarly()
        {
            var reply = XElement.Parse(
                $@"<d:GetContextWebInformation xmlns:d=""{D}"" xmlns:m=""{M}"" m:type=""SP.ContextWebInformation"">
                     <d:FormDigestTimeoutSeconds m:type=""Edm.Int32"">1800</d:FormDigestTimeoutSeconds>
                     <d:FormDigestValue>0x1234,13 Dec 2026 13:00:00 -0000</d:FormDigestValue>
                     <d:LibraryVersion>16.0.24322.12001</d:LibraryVersion>
                     <d:SiteFullUrl>https://127.0.0.1/sites/s</d:SiteFullUrl>
                     <d:SupportedSchemaVersions m:type=""Collection(Edm.String)""><d:element>14.0.0.0</d:element><d:element>15.0.0.0</d:element></d:SupportedSchemaVersions>
                     <d:WebFullUrl>https://127.0.0.1/sites/s/web</d:WebFullUrl>
                   </d:GetContextWebInformation>");

            // Taken before parsing to give the expiry window its lower bound; the upper bound is
            // read after parsing.
            var before = DateTime.Now;
            var info = ContextInformation.RestXmlFactory.CreateContextInformation(reply);

            Assert.Equal("https://127.0.0.1/sites/s", info.SiteFullUrl);
            Assert.Equal("https://127.0.0.1/sites/s/web", info.WebFullUrl);
            Assert.Equal("0x1234,13 Dec 2026 13:00:00 -0000", info.FormDigestValue);
            Assert.Equal(new[] { "14.0.0.0", "15.0.0.0" }, info.SupportedSchemaVersions);
            // 1800 seconds is 30 minutes, and Expires falls five minutes earlier, 25 minutes after
            // the parse, on the local clock. The window from before+25 to now+25 allows for the
            // time the parse itself takes.
            Assert.InRange(info.Expires, before.AddMinutes(25), DateTime.Now.AddMinutes(25));
        }

        /// <summary>
        /// The root element gets the name of the method whose reply it stands for, and carries the
        /// collection type.
        /// </summary>
        private static XElement FormValues(string rootName, string elements) =>
            XElement.Parse($@"<d:{rootName} xmlns:d=""{D}"" xmlns:m=""{M}"" m:type=""Collection(SP.ListItemFormUpdateValue)"">{elements}</d:{rootName}>");

        /// <summary>
        /// Builds one ListItemFormUpdateValue. A missing message becomes m:null="true", and
        /// HasException is lower-cased because bool.ToString gives "True" or "False". itemId
        /// defaults to 12.
        /// </summary>
        private static string Element(string field, string value, bool hasException, int errorCode = 0, string message = null, int itemId = 12) =>
            $@"<d:element m:type=""SP.ListItemFormUpdateValue""><d:ErrorCode m:type=""Edm.Int32"">{errorCode}</d:ErrorCode>" +
            (message == null ? @"<d:ErrorMessage m:null=""true"" />" : $"<d:ErrorMessage>{message}</d:ErrorMessage>") +
            $@"<d:FieldName>{field}</d:FieldName><d:FieldValue>{value}</d:FieldValue><d:HasException m:type=""Edm.Boolean"">{hasException.ToString().ToLowerInvariant()}</d:HasException><d:ItemId m:type=""Edm.Int32"">{itemId}</d:ItemId></d:element>";

        [Fact]
        public void ValidateUpdateListItemFailsWhenAnyFieldHasAnException()
        {
            var ok = SetMetadataResult.Create(FormValues("ValidateUpdateListItem", Element("Title", "A", false)));
            Assert.True(ok.Success);
            // m:null maps to null, not to an empty string.
            Assert.Null(ok.MetadataResults["Title"].ErrorMessage);

            // One failing field among successful ones makes the whole result fail.
            var failed = SetMetadataResult.Create(FormValues("ValidateUpdateListItem",
                Element("Title", "A", false) + Element("Amount", "abc", true, -2146232832, "Invalid number value.")));
            Assert.False(failed.Success);
            // The combined message carries each failing field as "name: message".
            Assert.Contains("Amount: Invalid number value.", failed.ErrorMessage);
            // The negative error code is parsed as a signed Int32.
            Assert.Equal(-2146232832, failed.MetadataResults["Amount"].ErrorCode);
        }

        [Fact]
        public void AddValidateUpdateItemGivesTheNewItemId()
        {
            // Both elements report item 42, in ItemId and as the Id field's value; the result's Id
            // must come out as 42.
            var created = CreateNewItemResult.Create(FormValues("AddValidateUpdateItemUsingPath",
                Element("Title", "A", false, itemId: 42) + Element("Id", "42", false, itemId: 42)));
            Assert.True(created.Success);
            Assert.Equal(42, created.Id);
        }

        [Fact]
        public void PostQueryJsonGivesRowsAndRefiners()
        {
            // RowCount is 1 but TotalRows is 3; the assert reads TotalRows, the full hit count,
            // not the number of rows returned.
            const string reply = @"{""ElapsedTime"":31,""PrimaryQueryResult"":{
                ""RelevantResults"":{""RowCount"":1,""TotalRows"":3,""TotalRowsIncludingDuplicates"":3,""Table"":{""Rows"":[{""Cells"":[
                    {""Key"":""DocId"",""Value"":""17"",""ValueType"":""Edm.Int64""},{""Key"":""Path"",""Value"":""https://127.0.0.1/sites/s/Docs/a.msg"",""ValueType"":""Edm.String""}]}]}},
                ""RefinementResults"":{""Refiners"":[{""Name"":""DocumentType"",""Entries"":[
                    {""RefinementCount"":""2"",""RefinementName"":""Contract"",""RefinementToken"":""\""ǂǂ436f6e7472616374\"""",""RefinementValue"":""Contract""}]}]}}}";

            var result = PostQueryResult.ParseJson(reply);

            var relevant = result.PrimaryQueryResult.RelevantResults;
            Assert.Equal(3, relevant.TotalRows);
            // Cells of a row are looked up by their Key.
            Assert.Equal("https://127.0.0.1/sites/s/Docs/a.msg", relevant.Rows.Single()["Path"].Value);
            var entry = result.PrimaryQueryResult.RefinementResults.Refiners["DocumentType"].Entries.Single();
            // The count arrives as the JSON string "2" and is parsed to the int 2.
            Assert.Equal(2, entry.RefinementCount);
            // The token keeps its inner quotes once JSON escapes are undone and is compared as
            // opaque text.
            Assert.Equal("\"ǂǂ436f6e7472616374\"", entry.RefinementToken);
        }
    }
}
