/*
 * Holds certificate details as plain strings in a serializable object, where each public property
 * reads and writes its own private field with no parsing, checks or shared state.
 */
namespace ZENRIVAN.WebPostnoOkence.ActiveX.Model.Certifikat
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    public class CertSubject
    {
        #region Member Variables
        /// <summary>
        /// Every field starts as null and stays null until its property is set.
        /// </summary>
        private string veljaOd;
        private string veljaDo;
        private string serialNumber;
        private string subject;
        private string publicKey;
        private string issuerName;
        #endregion
        #region Constructors and Destructors

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances when reading
        /// them back.
        /// </summary>
        public CertSubject()
        {
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Values are stored exactly as given, so any format, empty string or null passes through
        /// unchanged.
        /// </summary>
        public string VeljaOd
        {
            get { return this.veljaOd; }
            set { this.veljaOd = value; }
        }
        public string VeljaDo
        {
            get { return this.veljaDo; }
            set { this.veljaDo = value; }
        }
        public string SerialNumber
        {
            get { return this.serialNumber; }
            set { this.serialNumber = value; }
        }
        public string Subject
        {
            get { return this.subject; }
            set { this.subject = value; }
        }
        public string PublicKey
        {
            get { return this.publicKey; }
            set { this.publicKey = value; }
        }
       public string IssuerName
        {
            get { return this.issuerName; }
            set { this.issuerName = value; }
        }

        #endregion
    }
}
