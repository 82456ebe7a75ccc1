/*
 * Eight comparison modes; Equal is the default because its value is 0.
 */
namespace Telranix.SolneVo.Controls.Converters;

public enum CompareMode {
    Equal,
    NotEqual,
    Greater,
    GreaterOrEqual,
    Less,
    LessOrEqual,
    AndEqual,
    AndNotZero
}
