/*
 * One histogram extremum found by PeakFinder, with its bin index, count, type and a filter status.
 * It sorts by index and saves and loads its fields through ConfigurationNode.
 */
using System;

using CaldaVel.Common;
using CaldaVel.Common.Imaging;

namespace CaldaVel.Common.Imaging
{
public class Peak : IComparable, IConfigurable
{

#region Fields (4) 

	private int m_Index;
	private int m_Value;
	private int m_Type;
	private int m_Status;

#endregion Fields 

#region Properties (4) 

	public int Index
	{
		get { return m_Index; }
		set { m_Index = value; }
	}

	public int Value
	{
		get { return m_Value; }
		set { m_Value = value; }
	}

	/// <summary>
	/// PeakFinder sets 1 for a peak and -1 for a valley.
	/// </summary>
	public int Type
	{
		get { return m_Type; }
		set { m_Type = value; }
	}

	public int Status
	{
		get { return m_Status; }
		set { m_Status = value; }
	}

#endregion Properties 

#region Methods (4) 

// Public methods (3) 

	public int CompareTo(object x)
	{
		// The result is negative when this index is lower, which gives the ascending order used by
		// Array.Sort in FindPeaks. A non-Peak argument fails the cast.
		return (this.Index - ((Peak)x).Index);
	}
    
	public void LoadConfigData(ConfigurationNode sourceNode)
	{
		if (sourceNode==null) 
			return;
      
		// Status is neither loaded nor saved.
		m_Index = sourceNode.GetInt32("index", m_Index);
		m_Value = sourceNode.GetInt32("value", m_Value);
		m_Type = sourceNode.GetInt32("type", m_Type);
	}
    
	public void SaveConfigData(ConfigurationNode targetNode)
	{
		targetNode.AddValue("index", m_Index);
		targetNode.AddValue("value", m_Value);
		targetNode.AddValue("type", m_Type);
	}

#endregion Methods 

#region Constructors (1) 

	public Peak()
	{
	}

#endregion Constructors 
}
}
