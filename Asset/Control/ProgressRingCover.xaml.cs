/*
 * Code-behind of a XAML user control that only loads its markup.
 */
using System.Windows.Controls;

namespace IXVEVO.SCCM.Asset.Control
{
    public partial class ProgressRingCover : UserControl
    {
        public ProgressRingCover()
        {
            InitializeComponent();
        }
    }
}
