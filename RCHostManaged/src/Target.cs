/*
 * Describes a remote endpoint: a host name, a free-text description, and a port that stays 4223
 * unless the three-argument constructor or the Port setter changes it.
 */
using System;

namespace RCHostManaged
{
    public class Target
    {
        private string _Description;
        private string _Hostname;
        private UInt16 _Port = 4223;

        /// <summary>
        /// Description starts empty here. The two-argument constructor instead keeps whatever it is
        /// given, including null.
        /// </summary>
        public Target(string Hostname)
        {
            _Hostname = Hostname;
            _Description = string.Empty;

            return;
        }

        public Target(string Description, string Hostname)
        {
            _Description = Description;
            _Hostname = Hostname;

            return;
        }

        public Target(string Description, string Hostname, UInt16 Port)
        {
            _Description = Description;
            _Hostname = Hostname;
            _Port = Port;

            return;
        }

        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        public string Hostname
        {
            get { return _Hostname; }
            set { _Hostname = value; }
        }

        public UInt16 Port
        {
            get { return _Port; }
            set { _Port = value; }
        }

        /// <summary>
        /// True for any host name other than null or empty. The port and description are not
        /// checked.
        /// </summary>
        public bool Valid
        {
            get { return _Hostname != null && _Hostname != string.Empty; }
        }

        public override string ToString()
        {
            // For example, host "box" with the default port and description "lab" gives "box:4223
            // (lab)".
            return _Hostname + ":" + _Port + " (" + _Description + ")";
        }
    }
}
