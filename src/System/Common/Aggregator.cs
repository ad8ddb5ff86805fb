/*
 * Holds a fixed array of Part objects and looks them up by type through each part's IsType. An
 * aggregator is created around one part or by joining two existing ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace System.Common
{
  [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
  public class AggregateAttribute : Attribute
  {
    public AggregateAttribute(Type type)
    {
      AggregateType = type;
    }

    public Type AggregateType { get; private set; }
  }

  public class Aggregator
  {
    [InspectedProperty]
    private readonly Part[] components;

    /// <summary>
    /// The first aggregator's parts come before the second's, which decides which match
    /// GetComponent returns first.
    /// </summary>
    public Aggregator(Aggregator _first, Aggregator _second)
    {
      components = new Part[_first.components.Length + _second.components.Length];
      _first.components.CopyTo(components, 0);
      _second.components.CopyTo(components, _first.components.Length);
    }

    public Aggregator(Part component)
    {
      components = new Part[] { component };
    }

    public IEnumerable<Part> Components
    {
      get
      {
        return components;
      }
    }

    /// <summary>
    /// Returns the first part for which IsType matches, or null if none does.
    /// </summary>
    public Part GetComponent(Type type)
    {
      return components.FirstOrDefault((Part component) => component.IsType(type));
    }

    /// <summary>
    /// The as-cast gives null when the matching part is not actually a TComponentType.
    /// </summary>
    public TComponentType GetComponent<TComponentType>() where TComponentType : class
    {
      return GetComponent(typeof(TComponentType)) as TComponentType;
    }

    public Part[] GetComponents(Type type)
    {
      return components.Where((Part component) => component.IsType(type)).ToArray();
    }

    public TComponentType[] GetComponents<TComponentType>() where TComponentType : class
    {
      // OfType drops any matched part that is not of the requested CLR type.
      return GetComponents(typeof(TComponentType)).OfType<TComponentType>().ToArray();
    }
  }
}
