/*
 * Holds the properties shared by media nodes: a source Path, a Stretch mode and a brush transform
 * that Json.NET writes through RenderTransformConverter.
 */
using System.ComponentModel;
using System.Windows.Media;
using System.Windows;
using Newtonsoft.Json;


namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models
{
    public class MediaDocumentNode : Base2DDocumentNode
    {
        [JsonConverter(typeof(RenderTransformConverter))]
        public CompositeTransform BrushRelativeTransform { get; set; }
        /// <summary>
        /// Json.NET calls this method by its ShouldSerialize naming convention, so the transform is
        /// left out when it is null or its matrix is identity.
        /// </summary>
        public bool ShouldSerializeBrushRelativeTransform()
        {
            if (this.BrushRelativeTransform != null)
            {
                return !this.BrushRelativeTransform.Value.IsIdentity;
            }
            return false;
        }

        public MediaDocumentNode()
        {
            // The transform starts non-null, and Stretch starts at Fill to match its DefaultValue
            // attribute.
            this.BrushRelativeTransform = new CompositeTransform();
            this.Stretch = Stretch.Fill;
        }

        [DefaultValue((string)(null))]
        public string Path { get; set; }

        [DefaultValue(Stretch.Fill)]
        public Stretch Stretch { get; set; }

    }
}
