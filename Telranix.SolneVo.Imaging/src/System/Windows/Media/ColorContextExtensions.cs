using System.IO;
using System.Windows.Media;

namespace System.Windows.Media
{
    // Статический класс для extension methods
    public static class ColorContextExtensions
    {
        /// <summary>
        /// Получает массив байтов профиля цвета из ColorContext
        /// </summary>
        public static byte[] GetProfileBytes(this ColorContext context)
        {
            // The using block disposes the profile stream after the bytes are copied.
            using (Stream stream = context.OpenProfileStream())
            {
                // The buffer is sized to the whole stream, so the result holds the complete raw
                // ICC profile.
                byte[] bytes = new byte[stream.Length];
                stream.Read(bytes, 0, (int)stream.Length);
                return bytes;
            }
        }
    }
}
