/*
 * Immutable pair of a language code and a display name, and ToString returns the name, so anything
 * that shows the object through ToString displays the name.
 */
namespace Telranix.SolneVo.PhotoStudio.Core.Models
{
    public class LanguageReference
    {
        private readonly string _code;
        private readonly string _name;

        public LanguageReference(string code, string name)
        {
            _code = code;
            _name = name;
        }

        public string Code
        {
            get { return _code; }
        }

        public string Name
        {
            get { return _name; }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
