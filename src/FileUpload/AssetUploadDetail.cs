/*
 * Mutable record of one asset upload: the names, description and tags sent with it, plus its
 * current state and any failure message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Braveren.NGStudio.EditorComponents.Export.FileUpload
{
    internal class AssetUploadDetail
    {
        public AssetUploadDetail()
        {
        }

        internal String DisplayName;
        internal String FileName;
        internal String FileDescription;
        internal IList<String> FileTags;
        internal AssetUploadState State;
        internal string FailureMessage;
    }
}
