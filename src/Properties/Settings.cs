/*
 * Adds an empty constructor and two empty handlers to the generated settings class; nothing here
 * subscribes them to any event.
 */
namespace Launchy2Skype.Properties {
    
    internal sealed partial class Settings {
        
        public Settings() {
        }
        
        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
        }
        
        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
        }
    }
}
