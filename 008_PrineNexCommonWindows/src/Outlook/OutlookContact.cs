/*
 * A serializable business object carrying one address book entry. It holds identity data (entry
 * id, name, address, SID, type), contact details, and lazily resolved display data such as skills,
 * an info image and the display type. Fields are filled in bulk from a positional MAPI value array
 * through UpdateData, by copying properties from another IOutlookContact, or one at a time through
 * setters. Several getters raise the internal DataRequest event while their backing field is null,
 * so a subscriber can load data on demand. With no subscriber, those getters just return null.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Security.Principal;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;
using PrineNex.Common.Exceptions;
using PrineNex.Common.Windows.Properties;

namespace PrineNex.Common.Windows.Outlook
{
    using Resources = PrineNex.Common.Windows.Properties.Resources;

    [Serializable()]
    public class OutlookContact : BusinessObject, IOutlookContact
    {
        #region Events

        /// <summary>
        /// Raised by the lazy getters while their backing field is null. A subscriber can fill the
        /// fields, for example through UpdateData, which leaves most of them non-null.
        /// </summary>
        internal event EventHandler DataRequest;

        #endregion

        #region Member Fields

        /// <summary>
        /// The primary key is generated in the parameterless constructor and is replaced only by
        /// the copy constructor when the source is a BusinessObject.
        /// </summary>
        [ColumnInfo(true, false)]
        private Guid _outlookContactId;
        private string _entryId;
        private byte[] _image;
        private string _name;
        private string _address;
        private string _sid;
        private string _type;
        private string _title;
        private string _firstName;
        private string _lastName;
        private string _companyName;
        private string _street;
        private string _zip;
        private string _location;
        private string _country;
        private string _displayName;
        private string _initials;
        private string _department;
        private string _assistenz;
        private string _phone;
        private string _phone2;
        private string _fax;
        private string _mobile;
        private string _pager;
        private string _notes;
        private string _email;
        private string _supervisor;
        /// <summary>
        /// Nullable so the getter can tell "not loaded yet" apart from a real value.
        /// </summary>
        private DisplayTypes? _displayType;
        private DateTime? _birthday;
        #endregion

        #region BindingFieldValue Member Fields

        /// <summary>
        /// Cached by the Skills getter; it stays null, and is requested again on each read, while
        /// the loader returns null.
        /// </summary>
        private IList _skills;
        public const string SKILLTEXT_PROPERTYNAME = "SkillText";
        private string _skillText;

        public const string INFOIMAGE_PROPERTYNAME = "InfoImage";
        private Image _infoImage;

        public const string DISPLAYTYPE_PROPERTYNAME = "DisplayType";
        public const string COMPANYNAME_PROPERTYNAME = "CompanyName";
        public const string LOCATION_PROPERTYNAME = "Location";
        public const string DISPLAYNAME_PROPERTYNAME = "DisplayName";
        public const string DEPARTMENT_PROPERTYNAME = "Department";
        public const string PHONE_PROPERTYNAME = "Phone";
        public const string EMAIL_PROPERTYNAME = "Email";
        public const string POSITION_PROPERTYNAME = "Position";
        private string _position;
        private string _website;
        #endregion

        #region Constructors

        /// <summary>
        /// Every constructor chains here, so each contact starts with a fresh Guid key.
        /// </summary>
        public OutlookContact()
        {
            _outlookContactId = Guid.NewGuid();
        }

        /// <summary>
        /// Builds a contact from a positional MAPI value array whose layout is described at
        /// UpdateData.
        /// </summary>
        public OutlookContact(object[] mapiValues)
            : this()
        {
            UpdateData(mapiValues);
        }

        /// <summary>
        /// Copies each readable property of the source by reflection onto a writable property of
        /// this class with the same name, skipping null values. Read-only properties such as
        /// OutlookContactId, SkillText and InfoImage are not copied. Reading the source's getters
        /// can raise its own DataRequest, and an empty EntryId on the source throws from this
        /// class's EntryId setter.
        /// </summary>
        public OutlookContact(IOutlookContact contact)
            : this()
        {
            foreach (PropertyInfo pi in contact.GetType().GetProperties(BusinessObjectBindingFlags.InstanceProperties))
            {
                PropertyInfo piThis = this.GetType().GetProperty(pi.Name);

                if ((piThis != null) && (pi.CanRead) && (piThis.CanWrite))
                {
                    object propValue = pi.GetValue(contact, null);

                    if (propValue != null)
                        piThis.SetValue(this, propValue, null);
                }
            }

            // Replaces the fresh Guid with the source's key, so both objects share one primary key
            // value.
            if (contact is BusinessObject)
                _outlookContactId = (contact as BusinessObject).PrimaryKeyValue;
        }

        #endregion

        #region Business Properties

        [FieldName("_outlookContactId")]
        [ColumnInfo(true, false)]
        public Guid OutlookContactId
        {
            get { return _outlookContactId; }
        }

        #endregion

        #region Infos

        /// <summary>
        /// GARRATO contacts are looked up by Sid and all others by EntryId, which may itself raise
        /// DataRequest. A null result is not cached, so the loader is asked again on the next read.
        /// </summary>
        internal IList Skills
        {
            get
            {
                if (_skills == null)
                {
                    if (Type == OutlookContactType.GARRATO)
                        _skills = ContactLoader.Instance.GetSkillsBySid(this.Sid);
                    else
                        _skills = ContactLoader.Instance.GetSkillsByEntryId(this.EntryId);
                }
                return _skills;
            }
        }

        /// <summary>
        /// Built once from Skills by joining each BusinessObject's ToString with "; ", so two
        /// skills A and B give "A; B". The result is cached even when it is an empty string from a
        /// null Skills list, and it is not rebuilt if skills load later.
        /// </summary>
        [PromptName("SkillText")]
        public string SkillText
        {
            get
            {
                if (_skillText == null)
                {
                    _skillText = string.Empty;
                    if (Skills != null)
                    {
                        _skillText = string.Join("; ", Skills.OfType<BusinessObject>().Select(b => b.ToString()).ToArray());
                    }
                }
                return _skillText;
            }
        }

        /// <summary>
        /// Chosen once from DisplayType and cached. Reading it can trigger DataRequest through
        /// DisplayType, and a later change to DisplayType does not refresh the image.
        /// </summary>
        public Image InfoImage
        {
            get
            {
                if (_infoImage == null)
                    switch (DisplayType)
                    {
                        case DisplayTypes.olDistList:
                            _infoImage = Resources.Users;
                            break;
                        case DisplayTypes.olForum:
                            _infoImage = Resources.Folder;
                            break;
                        case DisplayTypes.olOrganization:
                            _infoImage = Resources.Room;
                            break;
                        case DisplayTypes.olAgent:
                            _infoImage = Resources.Resource;
                            break;
                        default:
                            _infoImage = Resources.User;
                            break;
                    }

                return _infoImage;
            }
        }

        [PromptName("DisplayType")]
        public DisplayTypes DisplayType
        {
            // If the data request still leaves the type unset, olUser is stored, so later reads
            // never raise the event again.
            get
            {
                if (!_displayType.HasValue)
                {
                    this.OnDataRequest();

                    if (!_displayType.HasValue)
                        _displayType = DisplayTypes.olUser;
                }
                return _displayType.Value;
            }
            set
            {
                _displayType = value;
            }
        }

        #endregion

        #region IsOutlookContact Members

        /// <summary>
        /// A null field triggers a data request before returning, and the result can still be null.
        /// The setter rejects null or empty values, but UpdateData writes the field directly.
        /// </summary>
        public string EntryId
        {
            get
            {
                if (_entryId == null)
                    this.OnDataRequest();

                return _entryId;
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                    throw new StringArgumentNullOrEmptyException("EntryId::value");

                _entryId = value;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public byte[] Image
        {
            get { return _image; }
            set { _image = value; }
        }

        public string Address
        {
            get { return _address; }
            set { _address = value; }
        }

        public string Sid
        {
            get { return _sid; }
            set { _sid = value; }
        }

        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public string FirstName
        {
            get { return _firstName; }
            set { _firstName = value; }
        }

        public string LastName
        {
            get { return _lastName; }
            set { _lastName = value; }
        }

        [PromptName("CompanyName")]
        public string CompanyName
        {
            // CompanyName, DisplayName, Department, Email and Position follow the same pattern:
            // each read raises DataRequest again for as long as the field stays null.
            get
            {
                if (_companyName == null)
                    this.OnDataRequest();
                return _companyName;
            }
            set
            {
                _companyName = value;
            }
        }

        public string Street
        {
            get { return _street; }
            set { _street = value; }
        }

        public string Zip
        {
            get { return _zip; }
            set { _zip = value; }
        }

        [PromptName("Location")]
        public string Location
        {
            get
            {
                if (_companyName == null)
                    this.OnDataRequest();
                return _location;
            }
            set
            {
                _location = value;
            }
        }

        public string Country
        {
            get { return _country; }
            set { _country = value; }
        }

        [PromptName("DisplayName")]
        public string DisplayName
        {
            get
            {
                if (_displayName == null)
                    this.OnDataRequest();
                return _displayName;
            }
            set
            {
                _displayName = value;
            }
        }

        public string Initials
        {
            get { return _initials; }
            set { _initials = value; }
        }

        [PromptName("Department")]
        public string Department
        {
            get
            {
                if (_department == null)
                    this.OnDataRequest();

                return _department;
            }
            set
            {
                _department = value;
            }
        }

        public string Assistenz
        {
            get { return _assistenz; }
            set { _assistenz = value; }
        }

        [PromptName("Phone")]
        public string Phone
        {
            get
            {
                if (_department == null)
                    this.OnDataRequest();
                return _phone;
            }
            set
            {
                _phone = value;
            }
        }

        public string Phone2
        {
            get { return _phone2; }
            set { _phone2 = value; }
        }

        public string Fax
        {
            get { return _fax; }
            set { _fax = value; }
        }

        public string Mobile
        {
            get { return _mobile; }
            set { _mobile = value; }
        }

        public string Pager
        {
            get { return _pager; }
            set { _pager = value; }
        }

        public string Notes
        {
            get { return _notes; }
            set { _notes = value; }
        }

        [PromptName("Email")]
        public string Email
        {
            get
            {
                if (_email == null)
                    this.OnDataRequest();
                return _email;
            }
            set
            {
                _email = value;
            }
        }

        public string Supervisor
        {
            get { return _supervisor; }
            set { _supervisor = value; }
        }

        public DateTime? Birthday
        {
            get { return _birthday; }
            set { _birthday = value; }
        }

        [PromptName("Position")]
        public string Position
        {
            get
            {
                if (_position == null)
                    this.OnDataRequest();
                return _position;
            }
            set { _position = value; }
        }

        public string Website
        {
            get { return _website; }
            set { _website = value; }
        }

        #endregion

        /// <summary>
        /// Invokes subscribers synchronously on the calling thread, and does nothing when none are
        /// attached.
        /// </summary>
        private void OnDataRequest()
        {
            if (this.DataRequest != null)
                this.DataRequest(this, EventArgs.Empty);
        }

        /// <summary>
        /// Positional layout: 0 entry id bytes, 1 display name, 2 email, 3 display type, 4 a code
        /// that can override it, 5 fallback email, 6 department, 7 company, 8 position and title, 9
        /// phone, 10 location, 11 SID bytes. Indices 0–4 and 11 are read only when at least three
        /// values are given. Department, company, position, title, phone and location are always
        /// assigned, and become an empty string when the array is too short or the value is not a
        /// string.
        /// </summary>
        internal void UpdateData(object[] contactValues)
        {
            //Person
            if (contactValues.Length >= 3)
            {
                // The entry id arrives as boxed bytes, which are unboxed and rendered as uppercase
                // hex without dashes; for example {0x0A, 0xFF} becomes "0AFF".
                if (contactValues[0] is Object[])
                {
                    byte[] binEntryId;
                    CastArray<Byte>(contactValues[0] as object[], out binEntryId);
                    _entryId = BitConverter.ToString(binEntryId).Replace("-", string.Empty);
                }
                _displayName = contactValues[1] as string ?? string.Empty;
                _email = contactValues[2] as string ?? string.Empty;
                if (contactValues.Length > 3 && contactValues[3] is Int32)
                {
                    _displayType = (DisplayTypes)contactValues[3];
                }

                // Code 7 maps to olOrganization and code 8 to olAgent, replacing the value from
                // index 3; any other code leaves it unchanged.
                if (contactValues.Length > 4 && contactValues[4] is Int32)
                {
                    switch ((Int32)contactValues[4])
                    {
                        case 7:
                            _displayType = DisplayTypes.olOrganization;
                            break;
                        case 8:
                            _displayType = DisplayTypes.olAgent;
                            break;
                    }
                }

                if (contactValues.Length > 11)
                {
                    if (contactValues[11] is Array)
                    {
                        // Each SID element is copied into a 28-byte buffer at the same index, then
                        // parsed as a binary SID from offset 0; its string form is what gets
                        // stored.
                        var sid = (Array)contactValues[11];
                        if (sid.Length > 0)
                        {
                            System.Byte[] bytes = new byte[28];
                            for (int i = sid.GetLowerBound(0); i <= sid.GetUpperBound(0); i++)
                                bytes[i] = (byte)sid.GetValue(i);

                            var sidString = new SecurityIdentifier(bytes, 0);
                            _sid = sidString.Value;
                        }
                    }
                }
            }

            // Index 5 is consulted only when index 2 gave no email.
            if (string.IsNullOrEmpty(_email) && contactValues.Length > 5)
                _email = contactValues[5] as string ?? string.Empty;

            //Work Address
            //Kostenstelle
            if (contactValues.Length > 6)
                _department = contactValues[6] as string ?? string.Empty;
            else
                _department = string.Empty;

            if (contactValues.Length > 7)
                _companyName = contactValues[7] as string ?? string.Empty;
            else
                _companyName = string.Empty;

            // Position and Title are both filled from index 8.
            if (contactValues.Length > 8)
                _position = contactValues[8] as string ?? string.Empty;
            else
                _position = string.Empty;

            //Post Title
            if (contactValues.Length > 8)
                _title = contactValues[8] as string ?? string.Empty;
            else
                _title = string.Empty;

            if (contactValues.Length > 9)
                _phone = contactValues[9] as string ?? string.Empty;
            else
                _phone = string.Empty;

            //Office Location / Liegenschaft
            if (contactValues.Length > 10)
                _location = contactValues[10] as string ?? string.Empty;
            else
                _location = string.Empty;
        }

        /// <summary>
        /// Unboxes each element to T. An element that is not a boxed T throws InvalidCastException,
        /// for example a boxed int when T is Byte.
        /// </summary>
        public void CastArray<T>(object[] arr, out T[] newarr)
        {
            T[] temp = new T[arr.Length];
            for (int i = 0; i < arr.Length; ++i)
            {
                temp[i] = (T)arr[i];
            }

            newarr = temp;
        }

        protected override void LockObject()
        {
            throw new System.NotImplementedException();
        }

        protected override void UnlockObject()
        {
            throw new System.NotImplementedException();
        }


    }
}
