/*
 * Identifies content by pairing a creation type with a local id string, comparing both parts so
 * keys work in equality checks and hashed collections.
 */
using System;

/// <summary>
///     Keys create a system for identifying content across game assets and
///     data.
/// </summary>
public struct ContentKey {
    public string LocalId;
    public CreationType Type;

    public static readonly ContentKey Empty = new ContentKey();
    
    public override int GetHashCode() {
        // A null LocalId adds 0, so Empty (default Type, null id) hashes to 0.
        return 17 * (int)Type + 23 * (LocalId == null ? 0 : LocalId.GetHashCode());
    }
    
    public override bool Equals(object obj) {
        if (!(obj is ContentKey)) {
            return false;
        }

        var other = (ContentKey)obj;
        // String equality is ordinal and case-sensitive, and two null ids count as equal.
        return Type == other.Type && LocalId == other.LocalId;
    }

    public static bool operator ==(ContentKey x, ContentKey y) {
        return x.Type == y.Type && x.LocalId == y.LocalId;
    }

    public static bool operator !=(ContentKey x, ContentKey y) {
        return !(x == y);
    }

    /// <summary>
    /// The id is not validated; null yields a key equal to Empty when type is the default.
    /// </summary>
    public static ContentKey Create(CreationType type, string id) {
        return new ContentKey {
            LocalId = id,
            Type = type
        };
    }
}
