/*
 * Carries the Skype version text from a version reply; its handler uses the reply only to start
 * the friend search.
 */
using System;
using Launchy2Skype.SkypeDTO;

namespace Launchy2Skype
{
    public delegate void OnSkypeVersionDelegate(SkypeVersionCommandEventArgs e);

    public class SkypeVersionCommandEventArgs
    {
        public string Version { get; set; }
    }
}
