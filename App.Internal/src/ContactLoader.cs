using System.IO;
using System.Xml;

namespace App.Internal
{
    /// <summary>
    /// Loads the contact information from an XML file.
    /// </summary>
    public class ContactLoader
    {
		public class ContactInfo
		{
	        /// <summary>The email address to be shown.</summary>
	        public string Email;
	        /// <summary>The contact name to be shown.</summary>
	        public string Name;
	        /// <summary>The phone number to be shown.</summary>
	        public string PhoneNumber;
	        /// <summary>The order number to be shown.</summary>
	        public string OrderNumber;
		}
        public ContactLoader(string path)
        {
            filePath= path;
            // Contact is created by its initializer before this body runs, so each early return
            // leaves every field null instead of throwing.
            if (!File.Exists(path)) return;
            string xml = File.ReadAllText(path);
            var doc = new XmlDocument();
            // Malformed XML throws XmlException out of the constructor.
            doc.LoadXml(xml);
            XmlElement rootEl = doc.DocumentElement;
            // LocalName ignores any namespace prefix on the root element.
            if (rootEl.LocalName != "DebugTools") return;
            XmlElement configEl = rootEl["ContactUs"];
            if (configEl == null) return;
            Contact.Name = configEl.GetAttribute("name");
            Contact.PhoneNumber = configEl.GetAttribute("phoneNo");
            Contact.Email = configEl.GetAttribute("email");
            Contact.OrderNumber = configEl.GetAttribute("orderNo");
        }

        private string filePath;

        /// <summary>Saves the contact info to the file, in the form the constructor reads.</summary>
        public void Save()
        {
            var doc = new XmlDocument();
            XmlElement configEl = doc.CreateElement("ContactUs");
            configEl.SetAttribute("name", Contact.Name);
            configEl.SetAttribute("phoneNo", Contact.PhoneNumber);
            configEl.SetAttribute("email", Contact.Email);
            configEl.SetAttribute("orderNo", Contact.OrderNumber);
            doc.AppendChild(doc.CreateElement("DebugTools")).AppendChild(configEl);
            doc.Save(filePath);
        }

        ///<summary>The contact info object</summary>
        public ContactInfo Contact = new ContactInfo();

    }
}
