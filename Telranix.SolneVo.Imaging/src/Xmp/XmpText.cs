/*
 * Holds a string value as-is, without trimming or checking it. The subclasses add only a
 * constructor. Read chooses the constructor by the declared property type, so each subclass needs
 * its public string constructor for Read to fill properties of that type.
 */
namespace Telranix.SolneVo.Imaging.Xmp
{
    public class XmpText : IXmpObject
    {
        private string m_value;

        /// <summary>
        /// Unlike the numeric wrappers, null is accepted here. GetValue and ToString then return
        /// null.
        /// </summary>
        public XmpText(string value)
        {
            m_value = value;
        }


        public override string ToString()
        {
            return m_value;
        }

        /// <summary>
        /// The setter lets callers change the text after construction, and Save and SavePng pick up
        /// the change.
        /// </summary>
        public string Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public object GetValue()
        {
            return m_value;
        }
    }

    public class XmpUrl : XmpText
    {
        public XmpUrl(string url) : base(url)
        {
        }
    }
    public class XmpUri : XmpText
    {
        public XmpUri(string url) : base(url)
        {
        }
    }

    public class XmpLocale : XmpText
    {
        public XmpLocale(string locale) :  base(locale)
        {
        }
    }

    public class XmpString : XmpText
    {
        public XmpString(string locale) : base(locale)
        {
        }
    }

    public class XmpMIMEType : XmpText
    {
        public XmpMIMEType(string mimeType) : base(mimeType)
        {
        }
    }

    public class XmpProperName : XmpText
    {
        public XmpProperName(string properName) : base(properName)
        {
        }
    }

    public class XmpAgentName : XmpText
    {
        public XmpAgentName(string agentName) : base(agentName)
        {
        }
    }

    public class XmpOpenChoiceOfText : XmpText
    {
        public XmpOpenChoiceOfText(string value) : base(value)
        {
        }
    }

    public class XmpClosedChoiceOfText : XmpText
    {
        public XmpClosedChoiceOfText(string value) : base(value)
        {
        }
    }

}
