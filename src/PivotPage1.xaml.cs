/*
 * Page whose code only loads its markup and adds no behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace BatteryPercent
{
    public partial class PivotPage1 : PhoneApplicationPage
    {
        public PivotPage1()
        {
            InitializeComponent();
        }
    }
}
