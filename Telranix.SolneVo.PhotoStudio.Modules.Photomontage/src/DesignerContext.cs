/*
 * Supplies the photomontage design surface with a snapping engine. The constructor passes the
 * service provider to the base context and creates one SnappingEngine, and the SnappingEngine
 * override returns that same instance for as long as the context lives.
 */
using System;

using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Tools.Behaviors.Tasks;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage
{
    /// <summary>
    /// Designer Context for photomontage
    /// </summary>
    public class DesignerContext : DesignerContextBase
    {
        /// <summary>
        /// Snapping engine
        /// </summary>
        private readonly ISnappingEngine _snappingEngine;

        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public DesignerContext(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
            // Created once per context, so every caller of SnappingEngine on this context gets the
            // same instance.
            _snappingEngine = new SnappingEngine();
        }
        #endregion

        #region DesignerService overrride

        /// <summary>
        /// Snapping engine
        /// </summary>
        public override ISnappingEngine SnappingEngine
        {
            get { return _snappingEngine; }
        }
        #endregion
    }
}
