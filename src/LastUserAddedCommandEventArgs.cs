/*
 * Declares the parameterless handler type for the signal that the last friend was added, which
 * starts the chat search.
 */
using Launchy2Skype.SkypeDTO;

namespace Launchy2Skype
{
    public delegate void OnLastUserAddedDelegate();
}
