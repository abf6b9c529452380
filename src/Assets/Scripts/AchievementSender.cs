/*
 * Accumulates achievement counts per type in memory, adding one per call, so they can be applied
 * together later through AchievementManger.AddMultiTypeCount, which takes a dictionary of this
 * shape.
 */
using System.Collections.Generic;

public class AchievementSender
{
    public Dictionary<EnumClass.AchievementType, int> container;
    public AchievementSender()
    {
        Initialize();
    }
    public void Initialize()
    {
        if (container != null)
            container.Clear();

        container = new Dictionary<EnumClass.AchievementType, int>();
    }
    public void AddChievementCount(EnumClass.AchievementType type)
    {
        if (!container.ContainsKey(type))
        {
            container.Add(type, 1);
        }
        else
        {
            container[type] = container[type] + 1;
        }
    }
}
