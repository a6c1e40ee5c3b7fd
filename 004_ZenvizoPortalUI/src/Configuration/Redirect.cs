/*
 * Declares a class with no members besides an empty constructor.
 */
using System.Configuration;
using Zenvizo.Portal.UI.Framework;
namespace Zenvizo.Portal.UI.Configuration
{
    class Redirect
    {
        public Redirect()
        {
        }
    }
}
