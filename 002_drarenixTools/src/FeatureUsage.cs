/*
 * Keeps a process-wide list of distinct feature names, which Monitoring adds as "name used" tags
 * to outgoing telemetry.
 */
using System.Collections.Generic;

namespace drarenix.Tools;
// ----------------------------------------------------------------------------------------
// Static class collecting feature usage
// ----------------------------------------------------------------------------------------
public static class FeatureUsage
{
  private static readonly List<string> features = new();

  public static void AddFeature(string feature)
  {
    if (!features.Contains(feature))
      features.Add(feature);
  }

  /// <summary>
  /// Returns the live list itself, so callers see later additions.
  /// </summary>
  public static IList<string> GetFeatures() => features;
}
