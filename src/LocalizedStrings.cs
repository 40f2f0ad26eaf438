/*
 * Exposes one shared AppResources instance through the instance property res, so every
 * LocalizedStrings object reads the same strings.
 */
using System.Windows;
using System.Windows.Controls;

namespace BatteryPercent
{
   public class LocalizedStrings
    {
       private static AppResources _res = new AppResources();
       public LocalizedStrings()
       {
       }
 
       public AppResources res
       {
         get { return _res; }
       }
    }
}
