using System;
using System.Collections.Generic;
using System.IO;

using System.Xml;

namespace RCHostManaged
{
    /// <summary>
    /// Saves the list as XML after every Add, Remove and SetDefault. If loading fails in the
    /// constructor, the manager simply starts with an empty list.
    /// </summary>
    public class TargetManager
    {
        public TargetManager()
        {
            // Find the path to the target list
            _TargetListSavePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Pririvia" + Path.DirectorySeparatorChar + "Targets.xml");
            // The folder may not exist yet on a new profile; without it no save could succeed.
            Directory.CreateDirectory(Path.GetDirectoryName(_TargetListSavePath));
            // The result is ignored, so a missing or unreadable file just means no targets at
            // start.
            LoadTargetList(_TargetListSavePath);
        }

        public void Add(Target Target)
        {
            _Targets.Add(Target);
            // Count is 1 only if the list was empty before this add. Adding to a list that already
            // has targets keeps the current default.
            if (_Targets.Count == 1)
            {
                // Set the first ever added target to be the default target
                _DefaultTarget = Target;
            }
            SaveTargetList(_TargetListSavePath);
        }

        public void Remove(Target Target)
        {
            // Clearing the default before saving means no entry is marked default. DefaultTarget
            // then falls back to the first remaining target.
            if (_DefaultTarget == Target)
            {
                _DefaultTarget = null;
            }
            _Targets.Remove(Target);
            SaveTargetList(_TargetListSavePath);
        }

        public void SetDefault(Target Target)
        {
            _DefaultTarget = Target;
            SaveTargetList(_TargetListSavePath);
        }

        public bool SaveTargetList(string Path)
        {
            // Create an XML doc here
            XmlDocument Doc = new XmlDocument();

            // Add an xml declaration
            Doc.AppendChild(Doc.CreateXmlDeclaration("1.0", "UTF-8", "yes"));
            
            // Add a whitespace
            Doc.AppendChild(Doc.CreateWhitespace("\n"));

            // Create the root node
            XmlNode RootNode = Doc.CreateNode(XmlNodeType.Element, "targets", "");

            // Add a whitespace to the root node
            RootNode.AppendChild(Doc.CreateWhitespace("\n"));

            // Add the root node
            Doc.AppendChild(RootNode);

            // Iterate through our targets
            foreach (Target Target_ in _Targets)
            {
                // Create a child node called "target".
                XmlNode TargetNode = Doc.CreateNode(XmlNodeType.Element, "target", "");

                // Create attributes
                XmlAttribute HostnameAttrib = Doc.CreateAttribute("hostname");
                XmlAttribute PortAttrib = Doc.CreateAttribute("port");
                XmlAttribute DescriptionAttrib = Doc.CreateAttribute("description");
                XmlAttribute IsDefaultAttrib = Doc.CreateAttribute("default");

                // Set values
                HostnameAttrib.Value = Target_.Hostname;
                PortAttrib.Value = Target_.Port.ToString();
                DescriptionAttrib.Value = Target_.Description;
                // bool.ToString writes "True" or "False", and bool.Parse in LoadTargetList reads
                // these back.
                IsDefaultAttrib.Value = (_DefaultTarget == Target_).ToString();
                
                // Append attributes
                TargetNode.Attributes.Append(HostnameAttrib);
                TargetNode.Attributes.Append(PortAttrib);
                TargetNode.Attributes.Append(DescriptionAttrib);
                TargetNode.Attributes.Append(IsDefaultAttrib);

                // Append the node
                RootNode.AppendChild(TargetNode);

                // Add a whitespace.
                RootNode.AppendChild(Doc.CreateWhitespace("\n"));
            }

            // Now save the document
            try
            {
                // Only IOException becomes false, and that includes a missing parent folder
                // (DirectoryNotFoundException). Other errors, such as denied access, reach the
                // caller.
                File.WriteAllText(Path, Doc.InnerXml);
            }
            catch (IOException)
            {
                return false;
            }
            return true;
        }

        public bool LoadTargetList(string Path)
        {
            // Make sure this file exists
            if (!File.Exists(Path))
            {
                return false;
            }

            try
            {
                // Load the xml doc
                XmlDocument Doc = new XmlDocument();
                // With no resolver, DTDs or entities named in the file are not fetched.
                Doc.XmlResolver = null;
                Doc.InnerXml = File.ReadAllText(Path);

                // We'll be inserting into our targets, so clear it here
                XmlNode RootNode = Doc.SelectSingleNode("//targets");
                // The list and its default are cleared before the loop. If the file has no targets
                // element, the loop throws, the outer catch returns false and the list stays empty.
                _Targets.Clear();
                _DefaultTarget = null;

                // Now iterate through our root nodes child nodes
                foreach (XmlNode TargetNode in RootNode.ChildNodes)
                {
                    // The empty catch skips nodes without attributes, such as whitespace. It also
                    // skips entries that lack an attribute or whose port is outside 0-65535.
                    try
                    {
                        // Get all the attributes
                        // We're fetching this the long way because this way Mono works too.
                        string Hostname = TargetNode.Attributes.GetNamedItem("hostname").Value;
                        string Description = TargetNode.Attributes.GetNamedItem("description").Value;
                        ushort Port = ushort.Parse(TargetNode.Attributes.GetNamedItem("port").Value);
                        bool IsDefault = bool.Parse(TargetNode.Attributes.GetNamedItem("default").Value);

                        // Create a target
                        Target Target_ = new Target(Description, Hostname, Port);
                        _Targets.Add(Target_);
                        // If several entries are marked True, the last one read wins.
                        if (IsDefault)
                        {
                            _DefaultTarget = Target_;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This is the live list, and changes made through it are not saved.
        /// </summary>
        public List<Target> Targets
        {
            get
            {
                return _Targets;
            }
        }

        public int TargetCount
        {
            get
            {
                return _Targets.Count;
            }
        }

        public Target DefaultTarget
        {
            get
            {
                if (_Targets.Count == 0)
                {
                    return null;
                }
                // Picks the first target and keeps it as the default, without saving.
                if (_DefaultTarget == null && _Targets.Count > 0)
                {
                    _DefaultTarget = _Targets[0];
                }
                return _DefaultTarget;
            }
            // Unlike SetDefault, this does not save the list.
            set
            {
                _DefaultTarget = value;
            }
        }

        private Target _DefaultTarget;
        private List<Target> _Targets = new List<Target>();
        private string _TargetListSavePath = string.Empty;
    }
}
