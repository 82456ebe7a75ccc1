/*
 * Holds lens details and lens-correction flags for the XMP schema with the prefix "aux", as plain
 * get/set properties that do no checks or conversion. Reference-typed values stay null until they
 * are set. The three correction flags are plain bools that start false, so a flag that was never
 * set reads the same as one set to false.
 */
namespace Telranix.SolneVo.Imaging.Xmp.Schemas
{
	/// <summary>
	/// Both this attribute and the Namespace property at the end give "aux". Nothing links the two,
	/// so a change to one must be copied to the other by hand.
	/// </summary>
	[XmpAttribute(Namespace = "aux")]
	public class AuxSchema : IXmpSchema
    {
        private XmpClosedChoiceOfText lens;
        private XmpClosedChoiceOfText serialNumber;
        private XmpText lensInfo;
        private XmpText lensID;
        /// <summary>
        /// The distance is kept as an XmpRational, not as a floating-point number.
        /// </summary>
        private XmpRational approximateFocusDistance;
        private bool lateralChromaticAberrationCorrectionAlreadyApplied;
        private bool distortionCorrectionAlreadyApplied;
        private bool vignetteCorrectionAlreadyApplied;

        /// <summary>
        /// Unlike the DublinCoreQueries properties, these carry no XmpAttribute with a PropertyId.
        /// </summary>
        public XmpClosedChoiceOfText Lens
        {
            get { return lens; }
            set { lens = value; }
        }

        public XmpClosedChoiceOfText SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        }

        public XmpText LensInfo
        {
            get { return lensInfo; }
            set { lensInfo = value; }
        }

        public XmpText LensID
        {
            get { return lensID; }
            set { lensID = value; }
        }

        public XmpRational ApproximateFocusDistance
        {
            get { return approximateFocusDistance; }
            set { approximateFocusDistance = value; }
        }

        public bool LateralChromaticAberrationCorrectionAlreadyApplied
        {
            get { return lateralChromaticAberrationCorrectionAlreadyApplied; }
            set { lateralChromaticAberrationCorrectionAlreadyApplied = value; }
        }

        public bool DistortionCorrectionAlreadyApplied
        {
            get { return distortionCorrectionAlreadyApplied; }
            set { distortionCorrectionAlreadyApplied = value; }
        }

        public bool VignetteCorrectionAlreadyApplied
        {
            get { return vignetteCorrectionAlreadyApplied; }
            set { vignetteCorrectionAlreadyApplied = value; }
        }

        /// <summary>
        /// Returns a constant that matches the class attribute, whatever the property values are.
        /// </summary>
        public string Namespace { get { return "aux"; } }

    }
}
