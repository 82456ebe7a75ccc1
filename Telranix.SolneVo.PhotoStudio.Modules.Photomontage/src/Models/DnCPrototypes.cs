/*
 * Defines the base model for 2D photomontage nodes and two Json.NET converters that cut WPF
 * objects down to the values worth persisting. The drop-shadow converter keeps only five effect
 * properties. The transform converter keeps only Matrix-typed properties and reads them back as a
 * CompositeTransform. Base2DDocumentNode holds size, opacity, transform, origin, clip and
 * placeholder state. Subclasses override ConvertToUIElement to build their own element, and
 * ApplyProperties copies the node's state onto it. A static DefaultOpacity is shared by every
 * node: UpdateDefaultValues writes it and SetDefaults reads it back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Telranix.SolneVo.Core;
using SharpVectors.Converters;
using SharpVectors.Renderers.Wpf;
using System.Windows.Media;
using System.Windows.Controls;
using Telranix.SolneVo.Controls;
using System.Windows.Media.Effects;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Documents;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models
{
    /// <summary>
    /// Writes a DropShadowEffect as a JSON object holding only its color, opacity, depth, direction
    /// and blur radius; CanConvert also answers true for typeof(object).
    /// </summary>
    public class DropShadowEffectConverter : JsonConverter
    {
        #region Constructors

        public DropShadowEffectConverter()
        {
        }
        #endregion

        #region JsonConverter overrides

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DropShadowEffect) || objectType == typeof(object);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // FromObject serializes the value into a token tree; tokens that are not objects are
            // written unchanged, and only objects are filtered.
            JToken t = JToken.FromObject(value);

            if(t.Type != JTokenType.Object)
            {
                t.WriteTo(writer);
            }
            else
            {
                JObject o = (JObject)t;
                // Names are copied to a list first because removing properties while enumerating
                // o.Properties() would change the collection being iterated.
                var propNames = o.Properties().Select(p => p.Name).ToList();

                // List of properties we want to serialize
                var goodProps = new List<string>
                {
                    "Color",
                    "Opacity",
                    "ShadowDepth",
                    "Direction",
                    "BlurRadius"
                };

                // Remove any properties not in the list
                foreach (var propName in propNames)
                {
                    if (!goodProps.Contains(propName))
                    {
                        o.Remove(propName);
                    }
                }

                // Write the same
                o.WriteTo(writer);
            }
        }

        public override Object ReadJson(JsonReader reader, Type objectType,
                object existingValue, JsonSerializer serializer)
        {
            // Reading does not undo the trimming: the JSON goes straight into a new
            // DropShadowEffect, so properties that were omitted keep their defaults.
            return serializer.Deserialize<DropShadowEffect>(reader);
        }
        #endregion
    }

    /// <summary>
    /// Persists a transform only through its Matrix-typed properties, and reads any such JSON back
    /// as a CompositeTransform.
    /// </summary>
    public class RenderTransformConverter : JsonConverter
    {
        #region Constructors

        public RenderTransformConverter()
        {
        }
        #endregion

        #region JsonConverter overrides

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Transform) || objectType == typeof(object);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            JToken t = JToken.FromObject(value);

            if(t.Type != JTokenType.Object)
            {
                t.WriteTo(writer);
            }
            else
            {
                JObject o = (JObject)t;
                var names = o.Properties().Select(p => p.Name).ToList();
                
                // Every public property of the runtime type whose type is not Matrix is removed
                // from the object, and removing a name that FromObject did not emit does nothing.
                value.GetType().GetProperties().Where(p => p.PropertyType != typeof(Matrix)).Select(p => p.Name).ForEach(p => o.Remove(p));
                // Write out the key-value pairs of the properties we want to write
                o.WriteTo(writer);
            }
        }

        public override Object ReadJson(JsonReader reader, Type objectType,
                object existingValue, JsonSerializer serializer)
        {
            // Whatever transform type was written, deserialization always produces a
            // CompositeTransform.
            return serializer.Deserialize<CompositeTransform>(reader);
        }
        #endregion
    }

    /// <summary>
    /// Represents a node in a <see cref="Base2DContainer"/> instance.
    /// </summary>
    public class Base2DDocumentNode : WpfDocumentNode
    {
        /// <summary>
        /// Width of the node in <see cref="DocumentNode.Parent"/> device-independent pixels.
        /// </summary>
        [DefaultValue(100)]
        [System.ComponentModel.TypeConverter(typeof(LengthConverter))]
        public double Width
        {
            get { return _width; }
            set { _width = value; }
        }

        /// <summary>
        /// Height of the node in <see cref="DocumentNode.Parent"/> device-independent pixels.
        /// </summary>
        [DefaultValue(100)]
        [System.ComponentModel.TypeConverter(typeof(LengthConverter))]
        public double Height
        {
            get { return _height; }
            set { _height = value; }
        }

        /// <summary>
        /// Arbitrary transform applied to the element.
        /// </summary>
        public CompositeTransform RenderTransform
        {
            get { return _composite; }
            set { _composite = value; }
        }

        /// <summary>
        /// By the ShouldSerialize&lt;Name&gt; convention the transform is skipped when it is null
        /// or its matrix is identity, so untransformed nodes carry no transform entry.
        /// </summary>
        public bool ShouldSerializeRenderTransform()
        {
            return RenderTransform != null && !RenderTransform.Value.IsIdentity;
        }

        /// <summary>
        /// Opacity applied to the node. Must be within [0, 1].
        /// </summary>
        [DefaultValue(1d)]
        public double Opacity
        {
            get { return _opacity; }
            set { _opacity = value; }
        }

        /// <summary>
        /// Origin of the <see cref="RenderTransform"/>, expressed as a fraction of the node's size; must be within [0, 1].
        /// </summary>
        [DefaultValue(typeof(Point), "0.5,0.5")]
        public Point RenderTransformOrigin
        {
            get { return _transformOrigin; }
            set { _transformOrigin = value; }
        }

        /// <summary>
        /// Accessor for the <see cref="RenderTransformOrigin"/> member which accounts for the <see cref="Width"/> and the
        /// <see cref="Height"/> of the element.
        /// </summary>
        public Point GetRenderTransformOriginInElementCoordinates()
        {
            // Turns the fractional origin into local units: for Width 200, Height 100 and origin
            // (0.5, 0.5) it returns (100, 50).
            return new Point(RenderTransformOrigin.X * Width, RenderTransformOrigin.Y * Height);
        }

        /// <summary>
        /// Accessor for the <see cref="RenderTransform"/> member which accounts for the <see cref="Width"/> and the
        /// <see cref="Height"/> of the element. 
        /// </summary>
        public Matrix GetEffectiveRenderTransform()
        {
            // Requires RenderTransform to be non-null; Matrix is a value type, so the changes
            // below do not alter the node's transform.
            Matrix matrix = RenderTransform.Value;
            Point origin = GetRenderTransformOriginInElementCoordinates();

            // Prepending a move to -origin and appending a move back to +origin makes the
            // transform pivot about the origin: a point p maps to (p - origin)·M + origin, so with
            // origin (100, 50) and a 90° rotation the point (100, 50) stays put.
            matrix.TranslatePrepend(-origin.X, -origin.Y);
            matrix.Translate(origin.X, origin.Y);

            return matrix;
        }

        /// <summary>
        /// Geometry used to clip this node.
        /// </summary>
        [DefaultValue(null)]
        public Geometry Clip
        {
            get { return _clip; }
            set { _clip = value; }
        }

        public override void UpdateDefaultValues()
        {
            base.UpdateDefaultValues();

            // DefaultOpacity is static, so this node's opacity becomes the value SetDefaults
            // restores for every node, not just this one.
            DefaultOpacity = Opacity;
        }

        protected override void SetDefaults()
        {
            base.SetDefaults();

            // Opacity comes from the shared DefaultOpacity, while size and origin go back to the
            // same 100×100 and (0.5, 0.5) used by the field initializers.
            Opacity = DefaultOpacity;
            IsVisible = true;
            Width = 100.0d;
            Height = 100.0d;
            RenderTransformOrigin = new Point(0.5d, 0.5d);
        }
        

        protected static double DefaultOpacity = 1.0d;
        #region Fields
        private double _width = 100.0f;
        private double _height = 100.0f;
        private CompositeTransform _composite;
        [DefaultValue(1d)]
        public string DataItemId;
        private double _opacity = 1.0f;
        private Point _transformOrigin = new Point(0.5f, 0.5f);
        private Geometry _clip;
        private bool m_isCutoutPlaceholder;

        #endregion
        #region Constructor
        public Base2DDocumentNode()
        {
            // Each node gets its own CompositeTransform, so ApplyProperties and
            // GetEffectiveRenderTransform find a non-null transform unless a caller later assigns
            // null.
            RenderTransform = new CompositeTransform();
        }
        #endregion
        /// <summary>
        /// Used to disable visibility when the Image is in CutoutPlaceholder state
        /// </summary>
        [DefaultValue(false)]
        public bool IsCutoutPlaceholder
        {
            get { return m_isCutoutPlaceholder; }
            set { m_isCutoutPlaceholder = value; }
        }

        #region Methods
        public virtual UIElement ConvertToUIElement(IDocumentLoader loader)
        {
            // A base node renders as an empty Border; subclasses build their own element and still
            // pass it through ApplyProperties.
            Border b = new Border();
            return ApplyProperties(b);
        }

        internal virtual UIElement ApplyProperties(UIElement element)
        {
            // Only a FrameworkElement is configured; for any other element fElt is null, so null
            // is returned instead of the input.
            FrameworkElement fElt = element as FrameworkElement;
            if (fElt != null)
            {
                fElt.Width = Width;
                fElt.Height = Height;
                // The raw matrix is used rather than GetEffectiveRenderTransform because WPF
                // applies the element's RenderTransformOrigin itself; the MatrixTransform holds a
                // snapshot, so later edits to the node do not reach the element.
                fElt.RenderTransform = new MatrixTransform(RenderTransform.Value);

                fElt.RenderTransformOrigin = RenderTransformOrigin;
                fElt.Opacity = Opacity;
                // CloneCurrentValue gives the element its own copy of the geometry instead of
                // sharing the model's instance.
                fElt.Clip = Clip == null ? null : Clip.CloneCurrentValue();
                fElt.Visibility = IsVisible ? Visibility.Visible : Visibility.Collapsed;

                // Placeholder state wins over IsVisible: a cutout placeholder is collapsed even
                // when IsVisible is true.
                if (IsCutoutPlaceholder)
                    fElt.Visibility = Visibility.Collapsed;
            };
            
            return fElt;
        }

        #endregion

    }
}
