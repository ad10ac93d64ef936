// Stands in for the platform's library definition: kind, name, path, references, use.
using System;
using System.Collections.Generic;

namespace Ath_CSharp.Models.Libs
{
    public partial class LibObjectDefinition
    {
        private static readonly IReadOnlyCollection<Guid> _None = new Guid[0];

        public LibObjectDefinition(LibraryFolder parent, Guid id, LibMetaData metaData, IReadOnlyCollection<Guid> referencedBy, IReadOnlyCollection<Guid> referencing, bool isUsed)
        {
            Parent = parent;
            Id = id;
            Update(metaData, referencedBy, referencing, isUsed);
        }

        public Guid Id { get; }
        public LibraryFolder Parent { get; internal set; }
        public LibraryObjectType ObjectType { get; private set; }
        public string Name { get; private set; }
        public LibDescription Description { get; private set; }
        public string ItemNumber { get; internal set; }
        public DateTime CreationTime { get; private set; }
        public DateTime ChangedTime { get; private set; }

        /// <summary>The definitions that reference this one; never null.</summary>
        public IReadOnlyCollection<Guid> IsReferencedBy { get; private set; }

        /// <summary>The definitions this one references; never null.</summary>
        public IReadOnlyCollection<Guid> IsReferencing { get; private set; }

        public bool IsReferenced => IsReferencedBy.Count > 0;
        public bool IsUsed { get; private set; }
        public bool IsNamed => !string.IsNullOrEmpty(Name);
        public bool IsEditable => LibraryHelper.IsEditable(ObjectType);

        /// <summary>The folder path and the name: "A\B\name".</summary>
        public string Path => (Parent?.Path ?? string.Empty) + Name;

        public void Update(LibMetaData metaData, IReadOnlyCollection<Guid> referencedBy, IReadOnlyCollection<Guid> referencing, bool isUsed)
        {
            metaData = metaData ?? new LibMetaData();
            ObjectType = metaData.Type;
            Name = metaData.Name ?? string.Empty;
            Description = new LibDescription(metaData.Label);
            ItemNumber = metaData.ItemNumber ?? string.Empty;
            CreationTime = metaData.CreationTime;
            ChangedTime = metaData.ChangedTime;
            IsReferencedBy = referencedBy ?? _None;
            IsReferencing = referencing ?? _None;
            IsUsed = isUsed;
        }

        public override string ToString() => Path;
    }
}
