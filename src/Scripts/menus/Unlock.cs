/*
 * Models story-map rewards that open once a key condition holds. The base Unlock names the reward
 * kind and a world index, and the subclasses supply the key, either story progress or a viewer
 * count. Descriptions come from localized templates in which "[X]" is replaced by a world name or
 * a viewer total. Sorting compares the key first, then the reward kind and value. MusicUnlock is a
 * separate record pairing a viewer threshold with a file and a color.
 */
using System;
using UnityEngine;

#region Story Map
public class Unlock
{
  public enum U {Story, Challenge, FollowUp, Sound}

  public U value_type;
  public int value;

  public Color color;

  public Unlock(U value_type, int value)
  {
    this.value_type = value_type;
    this.value = value;
  }

  /// <summary>
  /// Base unlocks have no key, so they always count as unlocked.
  /// </summary>
  public virtual bool Unlocked() { return true; }
  public virtual string KeyLongDescription() {
    return "";
  }
  public string ValueDescription() {
    string world_name = Data.Instance.Text.misc[$"area-{value}"];
    string value_desc = Data.Instance.Text.misc[$"unlock-{value_type}"];
    // The template must contain "[X]", which is replaced by the world name; the +3 skips its three
    // characters.
    return value_desc.Substring(0, value_desc.IndexOf("[X]")) + world_name + value_desc.Substring(value_desc.IndexOf("[X]") + 3);
  }

  /// <summary>
  /// Orders by the declaration order of value_type (Story, Challenge, FollowUp, Sound), then by
  /// value within the same type.
  /// </summary>
  public int CompareValue(Unlock other)
  {
    if (value_type == other.value_type)
      return value.CompareTo(other.value);
    else
      return value_type.CompareTo(other.value_type);
  }
}

public class StoryUnlock : Unlock, IComparable<StoryUnlock>
{
  public int key_world;

  public StoryUnlock(int key_world, U value_type, int value) : base(value_type, value)
  {
    this.key_world = key_world;
  }

  public override bool Unlocked() { return Data.story_progress >= key_world; }
  public override string KeyLongDescription() {
    string level_name = Data.Instance.Text.misc[$"area-{key_world}"];
    string key_desc = Data.Instance.Text.misc["unlockable-0b"];
    return key_desc.Substring(0, key_desc.IndexOf("[X]")) + level_name + key_desc.Substring(key_desc.IndexOf("[X]") + 3);
  }

  public int CompareTo(StoryUnlock other)
  {
    if (CompareKey(other) == 0)
      return CompareValue(other);
    else
      return CompareKey(other);
  }

  public int CompareKey(StoryUnlock other)
  {
    return key_world.CompareTo(other.key_world);
  }
}

public class ViewersUnlock : Unlock, IComparable<ViewersUnlock>
{
  public int key_viewers;
  public bool key_won;

  public ViewersUnlock(int key_viewers, bool key_won, U value_type, int value) : base(value_type, value)
  {
    this.key_viewers = key_viewers;
    this.key_won = key_won;
  }

  /// <summary>
  /// Needs the viewer threshold and, when key_won is set, a story_progress of at least 5.
  /// </summary>
  public override bool Unlocked() { return Data.viewers >= key_viewers && (!key_won || Data.story_progress >= 5); }
  public override string KeyLongDescription() {
    string key_desc = Data.Instance.Text.misc["unlockable-2c"];
    if (key_won) key_desc = $"Beat the game, {key_desc}";
    return $"{key_desc.Substring(0, key_desc.IndexOf("[X]"))}{key_viewers}{key_desc.Substring(key_desc.IndexOf("[X]") + 3)}";
  }

  public int CompareTo(ViewersUnlock other)
  {
    if (CompareKey(other) == 0)
      return CompareValue(other);
    else
      return CompareKey(other);
  }

  public int CompareKey(ViewersUnlock other)
  {
    return key_viewers.CompareTo(other.key_viewers);
  }
  
}

public class MusicUnlock
{
  public int unlock_viewers;
  public string file;

  public Color color;

  public MusicUnlock(int unlock_viewers, string file, Color color)
  {
    this.unlock_viewers = unlock_viewers;
    this.file = file;
    this.color = color;
  }
}
#endregion
