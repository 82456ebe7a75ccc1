/*
 * Turns the maker index that RawProcessor reads from the native parameter block into a named value
 * through a plain integer cast.
 */
namespace SolneVo.Imaging
{
    /// <summary>
    /// Camera maker index (enum LibRaw_cameramaker_index).
    /// </summary>
    public enum LibRawCameraMakers
    {
        /// <summary>
        /// Members after Unknown are numbered from 1 in the order written, so inserting or moving
        /// one shifts every later code; an index past the last member still casts, but it has no
        /// name.
        /// </summary>
        Unknown = 0,
        Agfa, Alcatel, Apple, Aptina, AVT, Baumer, Broadcom, Canon, Casio, CINE, Clauss, Contax,
        Creative, DJI, DXO, Epson, Foculus, Fujifilm, Generic, Gione, GITUP, Google, GoPro,
        Hasselblad, HTC, I_Mobile, Imacon, JK_Imaging, Kodak, Konica, Leaf, Leica, Lenovo, LG,
        Logitech, Mamiya, Matrix, Meizu, Micron, Minolta, Motorola, NGM, Nikon, Nokia, Olympus,
        OmniVison, Panasonic, Parrot, Pentax, PhaseOne, PhotoControl, Photron, Pixelink, Polaroid,
        RED, Ricoh, Rollei, RoverShot, Samsung, Sigma, Sinar, SMaL, Sony, ST_Micro, THL, VLUU,
        Xiaomi, XIAOYI, YI, Yuneec, Zeiss, OnePlus, ISG, VIVO, HMD_Global, HUAWEI, RaspberryPi,
        OmDigital
    }
}
