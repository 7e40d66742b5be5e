using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Braveren.NGStudio.EditorComponents.Export.Tools
{
    /// <summary>
    /// Plays a WAV sound from memory asynchronously
    /// </summary>
    public class SoundPlayerAsync
    {
        [DllImport("winmm.dll", EntryPoint = "PlaySound")]
        private static extern bool NativePlaySound(IntPtr sound, IntPtr module, SoundFlags flags);

        /// <summary>
        /// The pinned buffer of the sound being played
        /// </summary>
        private GCHandle _handle;

        /// <summary>
        /// Starts playing the WAV data of the stream; the data stays pinned until FreeHandle
        /// </summary>
        /// <param name="stream">WAV stream</param>
        public void PlaySound(Stream stream)
        {
            if (stream == null)
            {
                return;
            }

            byte[] buffer;
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                buffer = memory.ToArray();
            }

            FreeHandle();

            _handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                NativePlaySound(_handle.AddrOfPinnedObject(), IntPtr.Zero,
                    SoundFlags.SND_ASYNC | SoundFlags.SND_MEMORY | SoundFlags.SND_NODEFAULT);
            }
            catch (DllNotFoundException)
            {
            }
            catch (EntryPointNotFoundException)
            {
            }
        }

        /// <summary>
        /// Stops the sound and frees the pinned buffer
        /// </summary>
        public void FreeHandle()
        {
            if (!_handle.IsAllocated)
            {
                return;
            }

            try
            {
                NativePlaySound(IntPtr.Zero, IntPtr.Zero, SoundFlags.SND_SYNC);
            }
            catch (DllNotFoundException)
            {
            }
            catch (EntryPointNotFoundException)
            {
            }

            _handle.Free();
        }
    }
}
