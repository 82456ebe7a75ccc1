/*
 * Holds a camera's name and crop factor, built either from a plain name or from an XML element
 * whose child nodes supply those values; ToString returns the name.
 */
namespace Telranix.SolneVo.Imaging
{
    public class LensfunCamera
    {
        private readonly string m_Name;
        private readonly double m_CropFactor;

        /// <summary>
        /// The crop factor defaults to 1 when only a name is given.
        /// </summary>
        public LensfunCamera(string name)
        {
            m_CropFactor = 1;
            m_Name = name;
        }

        /// <summary>
        /// Name stays null unless a "model" child without attributes exists, and the last such
        /// child wins; a "cropfactor" child that fails to parse with the invariant culture leaves
        /// the factor at 1.
        /// </summary>
        public LensfunCamera(System.Xml.XmlNode root)
        {
            m_CropFactor = 1;
            if (root.HasChildNodes)
            {
                foreach (System.Xml.XmlNode node in root.ChildNodes)
                {
                    if (node.Name == "model")
                    {
                        if (node.Attributes.Count == 0)
                        {
                            m_Name = node.InnerText;
                        }
                    }
                    else
                    {
                        double val;
                        if (node.Name == "cropfactor" && double.TryParse(node.InnerText,
                            System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out val))
                        {
                            m_CropFactor = val;
                        }
                    }
                }
            }
        }

        public string Name { get { return m_Name; } }
        public double CropFactor { get { return m_CropFactor; } }

        public override string ToString()
        {
            return Name;
        }
    }
}
