using System;
using System.Common;

/// <summary>
/// A Part shares one aggregator with every part joined to it; lookups on any member see the same
/// component set.
/// </summary>
public class Part
{
    [InspectedProperty]
    Aggregator aggregator;

    // Taken before the two parts' locks, so joins from opposite sides cannot wait on each other.
    static readonly object aggregateLock = new object();

    public Part()
    {
        aggregator = new Aggregator(this);
    }
    /// <summary>
    /// 通过GetComponent获取组件。
    /// </summary>
    /// <param name="_type">组件类型。</param>
    /// <returns>对象的组件。</returns>
    public Part GetComponent(Type _type)
    {
        // The lock on this instance serialises lookups against Aggregate on the same part.
        lock (this)
        {
            return aggregator.GetComponent(_type);
        }
    }
    /// <summary>
    /// 通过GetComponent获取组件。
    /// </summary>
    /// <typeparam name="ComponentType">要获取的组件类型。</typeparam>
    /// <returns>对象的组件。</returns>
    public ComponentType GetComponent<ComponentType>() where ComponentType : class
    {
        lock (this)
        {
            return aggregator.GetComponent<ComponentType>();
        }
    }

    /// <summary>
    /// 通过GetComponents获取组件。
    /// </summary>
    /// <param name="_type">要获取的组件类型。</param>
    /// <returns>对象的组件。</returns>
    public Part[] GetComponents(Type _type)
    {
        lock (this)
        {
            return aggregator.GetComponents(_type);
        }
    }

    /// <summary>
    /// 通过GetComponents获取组件。
    /// </summary>
    /// <typeparam name="ComponentType">要获取的组件类型。</typeparam>
    /// <returns>对象的组件。</returns>
    public ComponentType[] GetComponents<ComponentType>() where ComponentType : class
    {
        lock (this)
        {
            return aggregator.GetComponents<ComponentType>();
        }
    }

    /// <summary>
    /// Merges both sides' aggregators into a new one and points every member at it. One join runs
    /// at a time, so the same pair locked in opposite order from the other side cannot deadlock.
    /// </summary>
    public void Aggregate(Part _target)
    {
        var target = _target;
        lock (aggregateLock)
        lock (this)
        {
            lock (target)
            {
                // Already in the same group, so merging again would duplicate members.
                if (aggregator == target.aggregator)
                {
                    return;
                }
                Aggregator aggregatorFinal = new Aggregator(aggregator, target.aggregator);
                foreach (var com in aggregatorFinal.Components)
                {
                    com.aggregator = aggregatorFinal;
                }
            }
        }
    }



}
