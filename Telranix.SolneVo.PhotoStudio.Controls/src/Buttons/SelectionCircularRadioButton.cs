/*
 * A RadioButton subclass that adds no members of its own; its constructor only calls
 * InitializeComponent, so all its look and behavior come from that initialization and the
 * RadioButton base.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Controls.Buttons
{
    public partial class SelectionCircularRadioButton : RadioButton
    {
        #region Constructors

        public SelectionCircularRadioButton()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Public Properties

        #endregion

        #region Events  

        #endregion

        #region Private/Protected Members 

        #endregion        
    }
}
