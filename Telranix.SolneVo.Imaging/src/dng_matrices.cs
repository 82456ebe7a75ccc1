/*
 * Holds shared color matrices as static properties. These include RGB to YCbCr and YCgCr tables
 * with offsets for float and 8-bit data, and a full-range YCbCr pair. Conversions between sRGB,
 * sRGB D65 and ProPhoto RGB are built by chaining each space's matrices through the connection
 * space. Chromatic adaptation matrices and two inverses follow. Static initializers run in textual
 * order, so each derived entry must stay below the entries it uses.
 */
namespace Telranix.SolneVo.Imaging
{
	public static class dng_matrices
	{

		/// <summary>
		/// The float offsets are the 8-bit offsets scaled to 0..1: 16/255 = 0.0627 and 128/255 =
		/// 0.50196.
		/// </summary>
		public static dng_matrix_4by3 RGBToYCgCr_Ipp32f { get; private set; } = new dng_matrix_4by3(
			0.257, -0.317, 0.439, 0.504, 0.438, -0.368,
			0.098, -0.121, -0.071, 0.06274509803921569,
			0.5019607843137255, 0.5019607843137255
		);

		/// <summary>
		/// YCgCr differs from YCbCr only in its second set of weights, -0.317, 0.438, -0.121 in
		/// place of -0.148, -0.291, 0.439.
		/// </summary>
		public static dng_matrix_4by3 RGBToYCgCr_Ipp8u { get; private set; } = new dng_matrix_4by3(
			0.257, -0.317, 0.439, 0.504, 0.438, -0.368,
			0.098, -0.121, -0.071, 16, 128,
			128
		);

		public static dng_matrix_4by3 RGBToYCbCr_Ipp32f { get; private set; } = new dng_matrix_4by3(
			0.257, -0.148, 0.439, 0.504, -0.291, -0.368,
			0.098, 0.439, -0.071, 0.06274509803921569, 0.5019607843137255,
			0.5019607843137255
		);

		public static dng_matrix_4by3 RGBToYCbCr_Ipp8u { get; private set; } = new dng_matrix_4by3(
			0.257, -0.148, 0.439, 0.504, -0.291, -0.368,
			0.098, 0.439, -0.071, 16, 128, 128
		);


		/// <summary>
		/// These are full-range coefficients; the luma weights 0.299, 0.587 and 0.114 sum to 1.
		/// </summary>
		public static dng_matrix_3by3 RGBToYCbCr { get; private set; } = new dng_matrix_3by3(
			0.299, -0.168736, 0.5, 0.587, -0.331264,
			-0.418688, 0.114, 0.5, -0.081312
		);

		public static dng_matrix_3by3 YCbCrToRGB { get; private set; } = new dng_matrix_3by3(
			1, 1, 1, 0, -0.34414, 1.772, 1.402,
			-0.71414, 0
		);

		/// <summary>
		/// The offsets undo the 0.5 chroma bias of RGBToYCbCr_Normalized: -1.402·0.5 = -0.701,
		/// (0.34414+0.71414)·0.5 = 0.52914, and -1.772·0.5 = -0.886.
		/// </summary>
		public static dng_matrix_4by3 YCbCrToRGB_Normalized { get; private set; } = new dng_matrix_4by3(
			1, 1, 1, 0, -0.34414, 1.772, 1.402,
			-0.71414, 0, -0.701, 0.52914, -0.886
		);

		public static dng_matrix_4by3 RGBToYCbCr_Normalized { get; private set; } = new dng_matrix_4by3(
			0.299, -0.168736, 0.5, 0.587, -0.331264, -0.418688, 0.114,
			0.5, -0.081312, 0, 0.5, 0.5
		);


		//
		// ProPhoto RGB
		//
		public static dng_matrix ProPhotoRGBToSRGB { get; private set; } = dng_space_sRGB.Instance.MatrixFromPCS * dng_space_ProPhoto.Instance.MatrixToPCS;

		/// <summary>
		/// The right-hand factor maps into the connection space and the left-hand factor maps out
		/// of it.
		/// </summary>
		public static dng_matrix ProPhotoRGBToSRGB_D65 { get; private set; } = dng_space_sRGB_D65.Instance.MatrixFromPCS * dng_space_ProPhoto.Instance.MatrixToPCS;

		public static dng_matrix SRGBToProPhotoRGB { get; private set; } = dng_space_ProPhoto.Instance.MatrixFromPCS * dng_space_sRGB.Instance.MatrixToPCS;

		public static dng_matrix SRGB_D65_ToProPhotoRGB { get; private set; } = dng_space_ProPhoto.Instance.MatrixFromPCS * dng_space_sRGB_D65.Instance.MatrixToPCS;

		//
		// Illum D65 to D50 and back
		//
		public static dng_matrix SRGB_D50_To_D65 { get; private set; } = dng_space_sRGB_D65.Instance.MatrixFromPCS * dng_space_sRGB.Instance.MatrixToPCS;

		/// <summary>
		/// Reverses SRGB_D50_To_D65 by swapping which space enters and which leaves the connection
		/// space.
		/// </summary>
		public static dng_matrix SRGB_D65_To_D50 { get; private set; } = dng_space_sRGB.Instance.MatrixFromPCS * dng_space_sRGB_D65.Instance.MatrixToPCS;

		//
		// Chromatic adaptation matrices
		//
		public static dng_matrix_3by3 Bradford { get; } = new dng_matrix_3by3(
			0.8950999975204468, 0.266400009393692, -0.16140000522136688,
			-0.7501999735832214, 1.7135000228881836, 0.03669999912381172,
			 0.03889999911189079, -0.06849999725818634, 1.0296000242233276
		);

		/// <summary>
		/// Coefficients carry single-precision rounding; for example, 0.8562 is stored as
		/// 0.8561999797821045.
		/// </summary>
		public static dng_matrix_3by3 CAT97s { get; } = new dng_matrix_3by3(
			0.8561999797821045, 0.33719998598098755, -0.19339999556541443,
			-0.8360000252723694, 1.8327000141143799, 0.0032999999821186066,
			0.0357000008225441, -0.04690000042319298, 1.011199951171875
		);

		public static dng_matrix_3by3 CAT02 { get; } = new dng_matrix_3by3(
			0.7328000068664551, 0.4296000003814697, -0.1624000072479248,
			-0.7035999894142151, 1.6974999904632568, 0.006099999882280827,
			0.003000000026077032, 0.01360000018030405, 0.9833999872207642
		);


		public static dng_matrix_3by3 VonKries { get; } = new dng_matrix_3by3(
			0.4002400040626526, 0.7075999975204468, -0.08081000298261642,
			-0.22630000114440918, 1.1653200387954712, 0.04569999873638153,
			0, 0, 0.9182199835777283
		);


		/// <summary>
		/// This must stay below Bradford, because an earlier initializer would still see Bradford
		/// as null.
		/// </summary>
		public static dng_matrix InvBradford { get; } = dng_matrix.Invert3by3(Bradford);


		/// <summary>
		/// The same ordering rule applies to VonKries; CAT97s and CAT02 have no inverse here.
		/// </summary>
		public static dng_matrix InvVonKries { get; } = dng_matrix.Invert3by3(VonKries);
	}
}
