/*
 * Holds the fixed English message texts used in this namespace as static read-only strings, each
 * assigned in a static constructor. Some texts are full sentences, some hold composite-format
 * placeholders such as {0} and {1} that the caller must fill with string.Format, and others simply
 * repeat their own field name. Because every field is readonly, the texts cannot change once the
 * constructor has run. The class is internal to its assembly.
 */
namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Being static, the class cannot be instantiated, so its members are read through the type
    /// name.
    /// </summary>
    internal static class ErrorMessages
    {
        /// <summary>
        /// No field has an initializer, so its value comes only from the static constructor below.
        /// A new field needs a matching assignment there, or it stays null.
        /// </summary>
        public static readonly string Unavailable;
        public static readonly string InvalidArrayRank;
        public static readonly string CannotAddAtomicUnitToUndoManager;
        public static readonly string CannotAddUndoUnitsToAnUndoContainerThatIsAlreadyClosed;
        public static readonly string CannotClearFromWithinAnOpenUndoContainer;
        public static readonly string CannotEndClosedUndoContainer;
        public static readonly string CannotEndUndoContainersOutOfOrder;
        public static readonly string CannotEndWithoutOpenUndoContainer;
        public static readonly string CannotModifySealedUndoUnitContainer;
        public static readonly string CannotNestAdds;
        public static readonly string CannotRedoFromWithinAnOpenUndoContainer;
        public static readonly string CannotUndoFromWithinAnOpenUndoContainer;
        public static readonly string ProgramFailed;
        public static readonly string StringEmpty;
        public static readonly string InvalidEmail;
        public static readonly string ItemIsAlreadyPresentInList;
        public static readonly string ValueOutOfRange;
        public static readonly string PropertySupportExpressionNotProperty;
        public static readonly string PropertySupportNotMemberAccessExpression;
        public static readonly string PropertySupportStaticExpression;
        public static readonly string RedoStackIsEmpty;
        public static readonly string ApplicationCouldNotBeExecuted;
        public static readonly string UndoStackIsEmpty;
        public static readonly string UndoUnitClearSelection;
        public static readonly string UndoUnitExtendSelection;
        public static readonly string UndoUnitRemoveDeletedNodesFromSelection;
        public static readonly string UndoUnitRemoveSelection;
        public static readonly string UndoUnitSetSelection;
        public static readonly string UndoUnitToggleSelection;
        public static readonly string RoundingDigitsOutOfRange;
        public static readonly string NaNNotAccepted;
        public static readonly string NegatingMinimumValue;
        public static readonly string ParameterMustBeNonNegative;
        public static readonly string ParameterOutOfRange;
        public static readonly string CannotCallMethodOnEmptyRect;
        public static readonly string CannotModifyEmptyRect;
        public static readonly string CannotModifyEmptySize;
        public static readonly string HeightMustBeNonNegative;
        public static readonly string WidthAndHeightMustBeNonNegative;
        public static readonly string WidthMustBeNonNegative;
        public static readonly string TransformNotInvertible;
        public static readonly string InvalidPixelFormat;
        public static readonly string OffsetMustBeNonNegative;
        public static readonly string ArrayTypeNotPixelFormat;
        public static readonly string ParameterMustBePositive;
        public static readonly string ParameterBelowMinimum;
        /// <summary>
        /// The runtime runs this constructor once, before the first access to any field of the
        /// class. Static readonly fields can be assigned only here or in an initializer. Each field
        /// declared above gets exactly one assignment here.
        /// </summary>
        static ErrorMessages()
        {
            Unavailable = "Unavailable";
            InvalidArrayRank = "Input array is not a valid rank.";
            // From here on, many texts equal their own field names rather than readable sentences,
            // so a caller that shows one of them displays that identifier text as it is.
            CannotAddAtomicUnitToUndoManager = "CannotAddAtomicUnitToUndoManager";
            CannotAddUndoUnitsToAnUndoContainerThatIsAlreadyClosed = "CannotAddUndoUnitsToAnUndoContainerThatIsAlreadyClosed";
            CannotClearFromWithinAnOpenUndoContainer = "CannotClearFromWithinAnOpenUndoContainer";
            CannotEndClosedUndoContainer = "CannotEndClosedUndoContainer";
            CannotEndUndoContainersOutOfOrder = "CannotEndUndoContainersOutOfOrder";
            CannotEndWithoutOpenUndoContainer = "CannotEndWithoutOpenUndoContainer";
            CannotModifySealedUndoUnitContainer = "CannotModifySealedUndoUnitContainer";
            CannotNestAdds = "CannotNestAdds";
            CannotRedoFromWithinAnOpenUndoContainer = "CannotRedoFromWithinAnOpenUndoContainer";
            CannotUndoFromWithinAnOpenUndoContainer = "CannotUndoFromWithinAnOpenUndoContainer";
            // {0} takes the program and {1} the exit code. For example,
            // string.Format(ProgramFailed, "tool", 2) gives "The program 'tool' failed with exit
            // code '2'.". Passing fewer arguments than the text has placeholders makes
            // string.Format throw a FormatException.
            ProgramFailed = "The program '{0}' failed with exit code '{1}'.";
            StringEmpty = "The string must have at least one character.";
            InvalidEmail = "The supplied email is invalid.";
            ItemIsAlreadyPresentInList = "ItemIsAlreadyPresentInList";
            // The single placeholder receives the rejected value, which appears between single
            // quotes in the result.
            ValueOutOfRange = "The value '{0}' is outside of the allowed range.";
            // These three texts contain underscores and end in an _Exception suffix, so unlike the
            // undo texts above they do not match their field names.
            PropertySupportExpressionNotProperty = "PropertySupport_ExpressionNotProperty_Exception";
            PropertySupportNotMemberAccessExpression = "PropertySupport_NotMemberAccessExpression_Exception";
            PropertySupportStaticExpression = "PropertySupport_StaticExpression_Exception";
            RedoStackIsEmpty = "RedoStackIsEmpty";
            // In a regular string literal, \' is just a single quote, so the result uses the same
            // quoting as ProgramFailed.
            ApplicationCouldNotBeExecuted = "The application \'{0}\' could not be executed.";
            UndoStackIsEmpty = "UndoStackIsEmpty";
            UndoUnitClearSelection = "UndoUnitClearSelection";
            UndoUnitExtendSelection = "UndoUnitExtendSelection";
            UndoUnitRemoveDeletedNodesFromSelection = "UndoUnitRemoveDeletedNodesFromSelection";
            UndoUnitRemoveSelection = "UndoUnitRemoveSelection";
            UndoUnitSetSelection = "UndoUnitSetSelection";
            UndoUnitToggleSelection = "UndoUnitToggleSelection";
            // The bounds 0 and 15 are written into the text rather than passed as placeholders, so
            // a different range means editing this text.
            RoundingDigitsOutOfRange = "Rounding digits must be between 0 and 15, inclusive.";
            NaNNotAccepted = "Function does not accept floating point Not-a-Number values.";
            NegatingMinimumValue = "Negating the minimum value of a twos complement number is invalid.";
            ParameterMustBeNonNegative = "Parameter must be greater than or equal to zero.";
            // The two placeholders take the lower and then the upper bound. With 1 and 10 it reads
            // "The parameter value must be between '1' and '10'.".
            ParameterOutOfRange = "The parameter value must be between \'{0}\' and \'{1}\'.";
            CannotCallMethodOnEmptyRect = "Cannot call this method on the Empty Rect.";
            CannotModifyEmptyRect = "Cannot modify this property on the Empty Rect.";
            CannotModifyEmptySize = "Cannot modify this property on the Empty Size.";
            HeightMustBeNonNegative = "Height must be non-negative.";
            WidthAndHeightMustBeNonNegative = "Width and Height must be non-negative.";
            WidthMustBeNonNegative = "Width must be non-negative.";
            // This text is an identifier with an underscore rather than a sentence, like the undo
            // texts above.
            TransformNotInvertible = "Transform_NotInvertible";
            // The placeholder is at the start of the text, so the formatted value comes before the
            // sentence.
            InvalidPixelFormat = "{0} is not a valid pixel format.";
            OffsetMustBeNonNegative = "Offset must be non-negative.";
            ArrayTypeNotPixelFormat = "Cannot match the type of this array to a pixel format.";
            ParameterMustBePositive = "The parameter value must be greater than zero.";
            // Unlike most sentence texts here, this one has no final period. {0} receives the
            // minimum value.
            ParameterBelowMinimum = "The parameter value cannot be less than \'{0}\'";
        }
    }
}
