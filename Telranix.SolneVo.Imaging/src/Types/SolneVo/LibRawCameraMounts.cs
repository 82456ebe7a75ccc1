/*
 * Names the lens and camera mount codes that RawProcessor gets by casting the 16-bit mount fields
 * of the lens makernotes.
 */
namespace SolneVo.Imaging
{
    /// <summary>
    /// Camera and lens mounts (enum LibRaw_camera_mounts).
    /// </summary>
    public enum LibRawCameraMounts
    {
        /// <summary>
        /// Zero stands for an undefined mount or a fixed lens, and each later member counts up by
        /// one in declaration order, so the order here has to stay as it is for the casts to land
        /// on the right names.
        /// </summary>
        Undefined_Mount_or_Fixed_Lens = 0,
        Alpa,
        C_Mount,
        Canon_EF_M,
        Canon_EF_S,
        Canon_EF,
        Canon_RF,
        Contax_N,
        Contax_645,
        Four_Thirds,
        m_4_3,
        Fuji_G,
        Fuji_GX,
        Fuji_X,
        Hasselblad_H,
        Hasselblad_V,
        Hasselblad_XCD,
        Leica_M,
        Leica_R,
        Leica_S,
        Leica_SL,
        Leica_TL,
        LPS_L_mount,
        Mamiya_RZ_RB,
        Mamiya_645,
        Sony_A,
        Nikkor_1,
        Nikkor_F,
        Nikkor_Z,
        PhaseOne_iXM_MV,
        PhaseOne_iXM_RS,
        PhaseOne_iXM,
        Pentax_645,
        Pentax_K,
        Pentax_Q,
        Ricoh_module,
        Rollei_bayonet,
        Samsung_NX_M,
        Samsung_NX,
        Sigma_SA_X3F,
        Sony_E,
        Large_format,
        Digital_Back,
        Fixed_Lens,
        /// <summary>
        /// A code beyond this last member still casts to the enum, but it has no name.
        /// </summary>
        Interchangeable_lens_mount_unknown
    }
}
