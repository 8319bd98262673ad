/*
 * Keeps the URL given at construction and opens it through the operating system's process start
 * when asked to show it.
 */
using System;

namespace De.BradeFen.CommonLib.Objects
{
    public class LauchWebSite
    {


        private String url;

        public LauchWebSite( String url )
        {
            this.url = url;
        }

        public void showWebSite()
        {
            System.Diagnostics.Process.Start( url );
        }
    }
}
