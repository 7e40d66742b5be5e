using System;

namespace Braveren.NGStudio.EditorComponents.Export.Tools {
   /// <summary>
   /// These are the Win32 PlaySound flags. SND_SYNC is zero, so HasFlag(SND_SYNC) is always true.
   /// </summary>
   [Flags]
   public enum SoundFlags {

      SND_SYNC = 0x00, // play synchronously (default)
      SND_ASYNC = 0x01, // play asynchronously
      SND_NODEFAULT = 0x02, // silence (!default) if sound not found
      SND_MEMORY = 0x04, // pszSound points to a memory file
      SND_LOOP = 0x08, // loop the sound until next sndPlaySound
      SND_NOSTOP = 0x10, // don't stop any currently playing sound
      SND_NOWAIT = 0x00002000, // don't wait if the driver is busy
      SND_ALIAS = 0x00010000, // name is a registry alias
      /// <summary>
      /// This value includes the SND_ALIAS bit, so testing for SND_ALIAS also matches SND_ALIAS_ID.
      /// </summary>
      SND_ALIAS_ID = 0x00110000, // alias is a predefined ID
      SND_FILENAME = 0x00020000, // name is file name
   }
}
