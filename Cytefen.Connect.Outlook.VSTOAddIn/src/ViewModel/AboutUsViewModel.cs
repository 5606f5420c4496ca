/*
 * Holds the text shown on an About Us view and the XML shape that such text can be read from.
 * AboutUsViewModel keeps sixteen string fields behind bindable properties, and each setter returns
 * early when the new value equals the stored one, otherwise stores it and calls
 * SignalPropertyChanged with that property's name. The classes below map an AboutUs root element
 * with Header, Url, Hq1, Hq2, Contact and Support children onto nested objects for XmlSerializer.
 * The view model's flat names mirror those nested members, as Hq1.Address pairs with Hq1Address
 * and Url.Navigateurl with NavigateUrl.
 */
using Cytefen.Connect.ViewModel;
namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    /// <summary>
    /// Every public property here has the same shape: a private backing field and a setter that
    /// notifies only on a real change, so bindings are not refreshed when the same text is assigned
    /// twice.
    /// </summary>
    public class AboutUsViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing fields start as null; nothing in this class sets defaults, so a bound view sees
        /// null for any value never assigned.
        /// </summary>
        private string _header;
        private string _hq1Name;
        private string _hq2Name;
        private string _contactDisplay;
        private string _contactPhone;
        private string _contactEmail;
        private string _supportDisplay;
        private string _supportPhone;
        private string _supportEmail;
        private string _supportAvailability;
        private string _hq1Address;
        private string _hq1MapUrl;
        private string _hq2Address;
        private string _hq2MapUrl;
        private string _displayUrl;
        private string _navigateUrl;
        public string Header
        {
            get { return _header; }
            set
            {
                // Static Equals compares strings by value and treats two nulls as equal, so
                // assigning "abc" over "abc", or null over null, returns here with no
                // notification, while "abc" over "abd" stores and signals.
                if (Equals(_header, value))
                {
                    return;
                }

                _header = value;
                SignalPropertyChanged(nameof(Header));
            }
        }
        /// <summary>
        /// Name, Address and MapUrl exist once for Hq1 and once for Hq2 as separate properties, so
        /// a view binds to each by its fixed name.
        /// </summary>
        public string Hq1Name
        {
            get { return _hq1Name; }
            set
            {
                if (Equals(_hq1Name, value))
                {
                    return;
                }

                _hq1Name = value;
                SignalPropertyChanged(nameof(Hq1Name));
            }
        }
        public string Hq2Name
        {
            get { return _hq2Name; }
            set
            {
                if (Equals(_hq2Name, value))
                {
                    return;
                }

                _hq2Name = value;
                SignalPropertyChanged(nameof(Hq2Name));
            }
        }
        /// <summary>
        /// ContactDisplay and SupportDisplay pair with the Display attribute of the Contact and
        /// Support elements below, while the phone and email properties pair with child elements.
        /// </summary>
        public string ContactDisplay
        {
            get { return _contactDisplay; }
            set
            {
                if (Equals(_contactDisplay, value))
                {
                    return;
                }

                _contactDisplay = value;
                SignalPropertyChanged(nameof(ContactDisplay));
            }
        }
        public string ContactPhone
        {
            get { return _contactPhone; }
            set
            {
                if (Equals(_contactPhone, value))
                {
                    return;
                }

                _contactPhone = value;
                SignalPropertyChanged(nameof(ContactPhone));
            }
        }
        public string ContactEmail
        {
            get { return _contactEmail; }
            set
            {
                if (Equals(_contactEmail, value))
                {
                    return;
                }

                _contactEmail = value;
                SignalPropertyChanged(nameof(ContactEmail));
            }
        }
        public string SupportDisplay
        {
            get { return _supportDisplay; }
            set
            {
                if (Equals(_supportDisplay, value))
                {
                    return;
                }

                _supportDisplay = value;
                SignalPropertyChanged(nameof(SupportDisplay));
            }
        }
        public string SupportPhone
        {
            get { return _supportPhone; }
            set
            {
                if (Equals(_supportPhone, value))
                {
                    return;
                }

                _supportPhone = value;
                SignalPropertyChanged(nameof(SupportPhone));
            }
        }
        public string SupportEmail
        {
            get { return _supportEmail; }
            set
            {
                if (Equals(_supportEmail, value))
                {
                    return;
                }

                _supportEmail = value;
                SignalPropertyChanged(nameof(SupportEmail));
            }
        }
        /// <summary>
        /// SupportAvailability has no counterpart in the contact group; only Support carries an
        /// Availability element.
        /// </summary>
        public string SupportAvailability
        {
            get { return _supportAvailability; }
            set
            {
                if (Equals(_supportAvailability, value))
                {
                    return;
                }

                _supportAvailability = value;
                SignalPropertyChanged(nameof(SupportAvailability));
            }
        }
        public string Hq1Address
        {
            get { return _hq1Address; }
            set
            {
                if (Equals(_hq1Address, value))
                {
                    return;
                }

                _hq1Address = value;
                SignalPropertyChanged(nameof(Hq1Address));
            }
        }
        public string Hq1MapUrl
        {
            get { return _hq1MapUrl; }
            set
            {
                if (Equals(_hq1MapUrl, value))
                {
                    return;
                }

                _hq1MapUrl = value;
                SignalPropertyChanged(nameof(Hq1MapUrl));
            }
        }
        public string Hq2Address
        {
            get { return _hq2Address; }
            set
            {
                if (Equals(_hq2Address, value))
                {
                    return;
                }

                _hq2Address = value;
                SignalPropertyChanged(nameof(Hq2Address));
            }
        }
        public string Hq2MapUrl
        {
            get { return _hq2MapUrl; }
            set
            {
                if (Equals(_hq2MapUrl, value))
                {
                    return;
                }

                _hq2MapUrl = value;
                SignalPropertyChanged(nameof(Hq2MapUrl));
            }
        }
        /// <summary>
        /// DisplayUrl and NavigateUrl are held independently, so the text shown for a link and the
        /// address it opens can differ.
        /// </summary>
        public string DisplayUrl
        {
            get { return _displayUrl; }
            set
            {
                if (Equals(_displayUrl, value))
                {
                    return;
                }

                _displayUrl = value;
                SignalPropertyChanged(nameof(DisplayUrl));
            }
        }
        public string NavigateUrl
        {
            get { return _navigateUrl; }
            set
            {
                if (Equals(_navigateUrl, value))
                {
                    return;
                }

                _navigateUrl = value;
                SignalPropertyChanged(nameof(NavigateUrl));
            }
        }
    }

    /// <summary>
    /// Each class maps one element by name. The C# property casing may differ from the XML name, as
    /// with Displayurl for the DisplayUrl element; the attribute's ElementName, not the property
    /// name, decides what is read and written.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "Url")]
    public class Url
    {
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "DisplayUrl")]
        public string Displayurl { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "NavigateUrl")]
        public string Navigateurl { get; set; }
    }

    /// <summary>
    /// Hq1 and Hq2 share the same three members; they are distinct types, each given its own root
    /// element name.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "Hq1")]
    public class Hq1
    {
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Name")]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Address")]
        public string Address { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "MapUrl")]
        public string Mapurl { get; set; }
    }

    [System.Xml.Serialization.XmlRootAttribute(ElementName = "Hq2")]
    public class Hq2
    {
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Name")]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Address")]
        public string Address { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "MapUrl")]
        public string Mapurl { get; set; }
    }

    /// <summary>
    /// ContactUs is written as a Contact element; Display is an XML attribute on it, not a child,
    /// e.g. &lt;Contact
    /// Display="..."&gt;&lt;Phone&gt;...&lt;/Phone&gt;&lt;Email&gt;...&lt;/Email&gt;&lt;/Contact&gt;.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "Contact")]
    public class ContactUs
    {
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Phone")]
        public string Phone { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Email")]
        public string Email { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Display")]
        public string Display { get; set; }
    }

    /// <summary>
    /// Support has the Contact layout plus an Availability child element.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "Support")]
    public class Support
    {
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Phone")]
        public string Phone { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Email")]
        public string Email { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Availability")]
        public string Availability { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Display")]
        public string Display { get; set; }
    }

    /// <summary>
    /// Root of the About Us document. When XmlSerializer reads it, any child element that is absent
    /// leaves its property null, so code reading Url, Hq1, Hq2, Contact or Support must allow for
    /// null before reaching into their members.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "AboutUs")]
    public class AboutUsModel
    {
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Header")]
        public string Header { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Url")]
        public Url Url { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Hq1")]
        public Hq1 Hq1 { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Hq2")]
        public Hq2 Hq2 { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Contact")]
        public ContactUs Contact { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Support")]
        public Support Support { get; set; }
    }
}
