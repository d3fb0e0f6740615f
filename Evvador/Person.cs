/*
 * Describes a trackable person: identity, profile picture, chat settings, map marker and last
 * known location. ChatSettings and LastKnownLocation start as their Empty values and
 * ProfileImageUrl as an empty string. ProfileImage, Marker, Name and ID start as null.
 */
using System;
using Evvador.Interfaces;
using System.Drawing;

namespace Evvador
{
	public class Person : IPerson
	{
        private IUserChatSettings m_chatSettings = UserChatSettings.Empty;
        private string m_name;
        private bool m_isTrackable;
        private string m_id;
        private string m_profileImageUrl = String.Empty;
        private Image m_profileImage;
        private ILocation m_lastKnownLocation = Location.Empty;

        #region IPerson Members

        public string ProfileImageUrl
        {
            get
            {
                return m_profileImageUrl;
            }
            set
            {
                m_profileImageUrl = value;
            }
        }

        public Image ProfileImage
        {
            get
            {
                return m_profileImage;
            }
            set
            {
                m_profileImage = value;
            }
        }

        public IUserChatSettings ChatSettings
        {
            get
            {
                return m_chatSettings;
            }
            set
            {
                m_chatSettings = value;
            }
        }

        #endregion

        #region ITrackable Members

        public string ID
        {
            get
            {
                return m_id;
            }
            set
            {
                m_id = value;
            }
        }

        public bool IsTrackable
        {
            get
            {
                return m_isTrackable;
            }
            set
            {
                m_isTrackable = value;
            }
        }

        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }

        #endregion

        #region IOverlay Members

        public ILocation LastKnownLocation
        {
            get
            {
                return m_lastKnownLocation;
            }
            set
            {
                m_lastKnownLocation = value;
            }
        }

        #endregion

        private IMarker m_marker;
        public IMarker Marker
        {
            get { return m_marker; }
            set { m_marker = value; }
        }

        /// <summary>
        /// Two persons are equal when ID, Name and LastKnownLocation all match; the location
        /// comparison uses that location's own Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            Person p = obj as Person;
            if (p == null) return false;
            return (Equals(this.ID, p.ID) && Equals(this.Name, p.Name) && Equals(this.LastKnownLocation, p.LastKnownLocation));
        }

        /// <summary>
        /// From ID and Name, which Equals compares too, so equal persons hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            // XOR of the two hashes, with a null part counting as 0, so an ID equal to the Name
            // gives 0. Changing ID or Name while the person sits in a hashed collection changes
            // its hash, and lookups no longer find it.
            return (ID == null ? 0 : ID.GetHashCode()) ^ (Name == null ? 0 : Name.GetHashCode());
        }
	}
}
