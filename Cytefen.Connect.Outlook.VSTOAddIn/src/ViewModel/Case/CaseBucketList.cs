/*
 * Reads and writes the case bucket configuration XML. Load parses each bucket with
 * CaseBucket.FromXml, which builds the nested CaseContainer with its ViewSettings, HideFields and
 * PollCase. Add, Remove and GenerateXml write the whole list back through the matching ToXml
 * methods. Scalars are read with ReadValue, so both the attribute form and the child-element form
 * load, but writing emits attributes, except HideFields entries, which become Field elements.
 * FileContainer, PostActions and Location stay raw XElements and are written back as they are.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cytefen.Connect.WpfControls.Settings.Case;

namespace Cytefen.Connect.ViewModel.Case
{
    /// <summary>
    /// The case buckets of the admin setting CaseBucketConfiguration: each bucket names the case
    /// list a new case is created in (CaseContainer), where the case's mails go (FileContainer) and
    /// what happens after the upload (PostActions). Values are read from an attribute or, without
    /// one, from a child element of the same name.
    /// </summary>
    public class CaseBucketList : ICaseBucketList
    {
        private static readonly XName CaseBucketsName = "CaseBuckets";
        private static readonly XName CaseBucketName = "CaseBucket";

        public List<ICaseBucket> CaseBuckets { get; set; } = new List<ICaseBucket>();

        /// <summary>
        /// Replaces the buckets with those in the XML; an empty text leaves the list empty.
        /// </summary>
        public void Load(string caseXml)
        {
            // The list is replaced, not cleared, so a reference or enumerator taken from the old
            // list still sees the old buckets. If parsing below throws XmlException, the list has
            // already been emptied.
            CaseBuckets = new List<ICaseBucket>();
            if (string.IsNullOrWhiteSpace(caseXml))
            {
                return;
            }

            var root = XElement.Parse(caseXml);
            // Accepts either a single CaseBucket root or any wrapper element. Descendants finds
            // buckets at any depth, so a CaseBucket nested in another is also loaded as an entry
            // of its own.
            var buckets = root.Name == CaseBucketName ? new[] { root } : root.Descendants(CaseBucketName);
            foreach (var bucket in buckets)
            {
                CaseBuckets.Add(CaseBucket.FromXml(bucket));
            }
        }

        /// <summary>
        /// Adds the bucket and returns the list's XML.
        /// </summary>
        public string Add(ICaseBucket caseBucket)
        {
            // Duplicates are not checked, so adding the same bucket twice writes it twice.
            CaseBuckets.Add(caseBucket);
            return GenerateXml();
        }

        /// <summary>
        /// Removes the bucket and returns the list's XML.
        /// </summary>
        public string Remove(ICaseBucket caseBucket)
        {
            // CaseBucket does not override Equals, so only the same instance is removed. For a
            // bucket that isn't in the list, nothing changes and the XML is still returned.
            CaseBuckets.Remove(caseBucket);
            return GenerateXml();
        }

        public string GenerateXml()
        {
            // Writes one CaseBucket element per entry, in list order, on one line without
            // indentation; an empty list gives <CaseBuckets />.
            return new XElement(CaseBucketsName, CaseBuckets.Select(CaseBucket.ToXml)).ToString(SaveOptions.DisableFormatting);
        }

        public IEnumerator<ICaseBucket> GetEnumerator()
        {
            return CaseBuckets.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal static string ReadValue(XElement element, string name)
        {
            // The attribute wins over the child element, and with neither, or with a null element,
            // the result is null. Example: <CaseBucket Title="A"><Title>B</Title></CaseBucket>
            // reads "A".
            return (string)element?.Attribute(name) ?? (string)element?.Element(name);
        }
    }

    public class CaseBucket : ICaseBucket
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public bool ExtractAttachments { get; set; }

        public ICaseContainer CaseContainer { get; set; }

        public XElement FileContainer { get; set; }

        public XElement PostActions { get; set; }

        public string ProjectFieldName { get; set; }

        /// <summary>
        /// The bucket is listed by its title.
        /// </summary>
        public override string ToString()
        {
            return Title;
        }

        internal static CaseBucket FromXml(XElement bucket)
        {
            var caseContainer = bucket.Element("CaseContainer");
            // ExtractAttachments is true only for the text "true" in any case, so "1", "yes" or a
            // missing value give false. CaseContainer, FileContainer and PostActions come only
            // from child elements, never from attributes.
            return new CaseBucket
            {
                Id = CaseBucketList.ReadValue(bucket, "Id"),
                Title = CaseBucketList.ReadValue(bucket, "Title"),
                ExtractAttachments = string.Equals(CaseBucketList.ReadValue(bucket, "ExtractAttachments"), "true", StringComparison.OrdinalIgnoreCase),
                ProjectFieldName = CaseBucketList.ReadValue(bucket, "ProjectFieldName"),
                CaseContainer = caseContainer == null ? null : Case.CaseContainer.FromXml(caseContainer),
                FileContainer = bucket.Element("FileContainer"),
                PostActions = bucket.Element("PostActions")
            };
        }

        internal static XElement ToXml(ICaseBucket bucket)
        {
            // Id and Title are always written, as empty strings when null, so reading them back
            // gives "" instead of null. The bool attribute is written as "true"/"false", which
            // FromXml accepts. Null optional parts are left out because XElement skips null
            // content.
            return new XElement("CaseBucket",
                new XAttribute("Id", bucket.Id ?? string.Empty),
                new XAttribute("Title", bucket.Title ?? string.Empty),
                new XAttribute("ExtractAttachments", bucket.ExtractAttachments),
                bucket.ProjectFieldName == null ? null : new XAttribute("ProjectFieldName", bucket.ProjectFieldName),
                bucket.CaseContainer == null ? null : Case.CaseContainer.ToXml(bucket.CaseContainer),
                bucket.FileContainer,
                bucket.PostActions);
        }
    }

    public class CaseContainer : ICaseContainer
    {
        public IViewSettings DefaultView { get; set; }

        public string CaseValueField { get; set; }

        public XElement Location { get; set; }

        public IPollCase PollCase { get; set; }

        internal static CaseContainer FromXml(XElement container)
        {
            // A missing HideFields element gives an empty list, so HideFields is never null
            // whenever ViewSettings exists.
            var viewSettings = container.Element("ViewSettings");
            var pollCase = container.Element("PollCase");
            return new CaseContainer
            {
                CaseValueField = CaseBucketList.ReadValue(container, "CaseValueField"),
                Location = container.Element("Location"),
                DefaultView = viewSettings == null ? null : new ViewSettings
                {
                    DefaultView = CaseBucketList.ReadValue(viewSettings, "DefaultView"),
                    HideFields = new HideFields { Fields = viewSettings.Element("HideFields")?.Elements("Field").Select(f => f.Value).ToList() ?? new List<string>() }
                },
                PollCase = pollCase == null ? null : new PollCase
                {
                    FieldValue = CaseBucketList.ReadValue(pollCase, "FieldValue"),
                    Retries = CaseBucketList.ReadValue(pollCase, "Retries"),
                    RetryTimeOut = CaseBucketList.ReadValue(pollCase, "RetryTimeOut")
                }
            };
        }

        internal static XElement ToXml(ICaseContainer container)
        {
            // HideFields is always written inside ViewSettings, even when empty. The PollCase
            // attributes are always written, as empty strings when null, so a null value reads
            // back as "".
            return new XElement("CaseContainer",
                container.CaseValueField == null ? null : new XAttribute("CaseValueField", container.CaseValueField),
                container.Location,
                container.DefaultView == null ? null : new XElement("ViewSettings",
                    container.DefaultView.DefaultView == null ? null : new XAttribute("DefaultView", container.DefaultView.DefaultView),
                    new XElement("HideFields", (container.DefaultView.HideFields ?? Enumerable.Empty<string>()).Select(f => new XElement("Field", f)))),
                container.PollCase == null ? null : new XElement("PollCase",
                    new XAttribute("FieldValue", container.PollCase.FieldValue ?? string.Empty),
                    new XAttribute("Retries", container.PollCase.Retries ?? string.Empty),
                    new XAttribute("RetryTimeOut", container.PollCase.RetryTimeOut ?? string.Empty)));
        }
    }

    public class ViewSettings : IViewSettings
    {
        public IHideFields HideFields { get; set; }

        public string DefaultView { get; set; }
    }

    public class HideFields : IHideFields
    {
        /// <summary>
        /// Enumerating the object walks this list, so replacing the list changes what later
        /// enumerations see.
        /// </summary>
        public List<string> Fields { get; set; } = new List<string>();

        public IEnumerator<string> GetEnumerator()
        {
            return Fields.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class PollCase : IPollCase
    {
        public string FieldValue { get; set; }

        /// <summary>
        /// Retries and RetryTimeOut are kept as the text that was read; FromXml does not parse them
        /// into numbers.
        /// </summary>
        public string Retries { get; set; }

        public string RetryTimeOut { get; set; }
    }
}
