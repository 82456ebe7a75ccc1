using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace WIC
{
    /// <summary>
    /// The part of IWICBitmapDecoderInfo that is called here. Slots before GetFileExtensions keep
    /// the native vtable order (IWICComponentInfo, then IWICBitmapCodecInfo) and are never called.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("d8cd007f-d08f-4191-9bfc-236ea7f0e4b5")]
    public interface IWICBitmapDecoderInfo
    {
        void GetComponentType();
        void GetCLSID();
        void GetSigningStatus();
        void GetAuthor();
        void GetVendorGUID();
        void GetVersion();
        void GetSpecVersion();
        void GetFriendlyName();
        void GetContainerFormat();
        void GetPixelFormats();
        void GetColorManagementVersion();
        void GetDeviceManufacturer();
        void GetDeviceModels();
        void GetMimeTypes();

        /// <summary>
        /// Comma-separated extensions, e.g. ".tiff,.tif". With a null buffer only the required
        /// length is returned.
        /// </summary>
        void GetFileExtensions([In] int cchFileExtensions, [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U2, SizeParamIndex = 0)] char[] wzFileExtensions, [Out] out int pcchActual);
    }

    /// <summary>
    /// The part of IWICImagingFactory that is called here; the 20 slots before
    /// CreateComponentEnumerator keep the native vtable order and are never called.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("ec5ec8a9-c395-4314-9c77-54d7a935ff70")]
    internal interface IWICImagingFactory
    {
        void CreateDecoderFromFilename();
        void CreateDecoderFromStream();
        void CreateDecoderFromFileHandle();
        void CreateComponentInfo();
        void CreateDecoder();
        void CreateEncoder();
        void CreatePalette();
        void CreateFormatConverter();
        void CreateBitmapScaler();
        void CreateBitmapClipper();
        void CreateBitmapFlipRotator();
        void CreateStream();
        void CreateColorContext();
        void CreateColorTransformer();
        void CreateBitmap();
        void CreateBitmapFromSource();
        void CreateBitmapFromSourceRect();
        void CreateBitmapFromMemory();
        void CreateBitmapFromHBITMAP();
        void CreateBitmapFromHICON();

        IEnumUnknown CreateComponentEnumerator([In] uint componentTypes, [In] uint options);
    }

    [ComImport]
    [Guid("cacaf262-9370-4615-a13b-9f5539da4c0a")]
    internal class WICImagingFactory
    {
    }

    public static class WicHelper
    {
        private const uint WICDecoder = 0x1;
        private const uint WICComponentEnumerateDefault = 0x0;

        /// <summary>
        /// The decoders installed with WIC, as the imaging factory enumerates them.
        /// </summary>
        public static IEnumerable<IWICBitmapDecoderInfo> GetBitmapDecoderInfos()
        {
            var factory = (IWICImagingFactory)new WICImagingFactory();
            IEnumUnknown enumerator = factory.CreateComponentEnumerator(WICDecoder, WICComponentEnumerateDefault);
            var item = new object[1];
            // The end is told by the fetched count (Next returns S_FALSE there, a success code).
            while (true)
            {
                enumerator.Next(1, item, out int fetched);
                if (fetched != 1)
                {
                    yield break;
                }
                if (item[0] is IWICBitmapDecoderInfo info)
                {
                    yield return info;
                }
            }
        }
    }
}
