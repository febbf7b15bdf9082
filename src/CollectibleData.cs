/*
 * Saved record of unlocked collectibles, written to and read from JSON by
 * CollectibleSerialization.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

[Serializable]
public class CollectibleData
{
    public List<HiddenCollectible> hiddenCollectibleData = new List<HiddenCollectible>();
    public List<StoryCollectible> storyCollectibleData = new List<StoryCollectible>();
}
