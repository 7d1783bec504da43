/*
 * Carries one suspicion raised during validation, either as a packed code whose bits also give
 * level, type and recommended actions, or as a description with explicit or default
 * classification. Description looks up text from resources by the code's name, falls back to the
 * stored text and merges in the arguments; ToString wraps the result in a bracketed summary.
 */
using App.DriverLicensing;
using MelmeVel.DLIDLib.Validation;
using Microsoft.VisualBasic;
using System;

namespace MelmeVel.DLIDLib.Validation
{
  /// <summary>
  /// Data structure used to communicate suspicions to client classes that may be interested in hearing.
  /// </summary>
  public class SuspectData
  {
    private SuspicionCode scode;
    private SuspicionType stype;
    private SuspicionLevel slevel;
    private RecommendedActions ractions;
    private object[] args;
    private string desc;

    /// <summary>
    /// Splits the packed code by bit masks: the low 20 bits keep the code, bits 20-23 the actions,
    /// 24-27 the type and 28-30 the level; e.g. 0x21300005 gives code 0x5, actions 0x00300000, type
    /// 0x01000000, level 0x20000000.
    /// </summary>
    internal SuspectData(SuspicionCode code, params object[] args)
    {
      this.scode = code & (SuspicionCode)0x000FFFFF;
      this.args = args;
      this.slevel = (SuspicionLevel)((int)code & 0x70000000);
      this.stype = (SuspicionType)((int)code & 0x0F000000);
      this.ractions = (RecommendedActions)((int)code & 0x00F00000);
    }
    internal SuspectData(string suspicion, SuspicionLevel level, SuspicionType type, RecommendedActions actions, params object[] args)
    {
      this.desc = suspicion;
      this.slevel = level;
      this.stype = type;
      this.ractions = actions;
      this.args = args;
    }
    /// <summary>
    /// With no code, scode stays zero, so Description uses this text directly; the classification
    /// defaults to low, unspecified and no actions.
    /// </summary>
    internal SuspectData(string suspicion, params object[] args)
    {
      this.desc = suspicion;
      this.slevel = SuspicionLevel.Low;
      this.stype = SuspicionType.Unspecified;
      this.ractions = RecommendedActions.None;
      this.args = args;
    }

    public SuspicionCode Code
    {
      get
      {
        return this.scode;
      }
    }
    public SuspicionType SuspicionType
    {
      get
      {
        return this.stype;
      }
    }
    public SuspicionLevel SuspicionLevel
    {
      get
      {
        return this.slevel;
      }
    }
    public RecommendedActions RecommendedActions
    {
      get
      {
        return this.ractions;
      }
    }

    public object[] Args
    {
      get
      {
        // Returns a shallow copy so callers cannot replace elements of the stored array.
        return (object[])this.args.Clone();
      }
    }

    public string Description
    {
      get
      {
        string result = null;
        string aDesc = null;

        //test for resource first
        if (scode != 0)
        {
          aDesc = ParserResources.Resources.GetString(scode.ToString());
          if (string.IsNullOrEmpty(aDesc))
            aDesc = this.desc;
        }
        else
        {
          aDesc = this.desc;
        }
        if (!string.IsNullOrEmpty(aDesc))
        {
          if (args.Length > 0)
          {
            // Text with a {0} placeholder takes the args by position; otherwise they are appended
            // comma-joined, e.g. "Bad date" with args 1, 2 gives "Bad date: 1, 2.".
            if (aDesc.Contains("{0}"))
              result = string.Format(Defaults.Culture, aDesc, args);
            else
              result = aDesc + ": " + Strings.Join(args, ", ") + ".";
          }
          else
            result = aDesc;
        }
        else
        {
          // With no text, args alone still give a labelled line; otherwise the result is null, and
          // ToString then leaves out the description slot.
          if (this.args.Length > 0)
            result = "Suspicion Code: " + Strings.Join(args, ", ");
          else
            result = null;
        }
        return result;
      }
    }

    public override string ToString()
    {
      string result = default(string);

      string desc = this.Description;
      if (desc != null)
      {
        result = string.Format(Defaults.Culture, "[{0}|{1}|{2}] {3} ({4})", new[]{
          scode.ToString(), stype.ToString(), slevel.ToString(), desc, ractions.ToString()});
      }
      else
        result = string.Format(Defaults.Culture, "[{0}|{1}|{2}] ({3})", new[]{
          scode.ToString(), stype.ToString(), slevel.ToString(), ractions.ToString()});

      return result;
    }
  }
}
