/*
 * Orders and equates URIs by their escaped serialized form, ignoring case. Two nulls are equal,
 * and null sorts before any URI. Outside code can get an instance only through CreateUriComparer.
 */
namespace PELTELOR.ElreVia.GitShared
{
  using System;
  using System.Collections.Generic;

  public sealed class UriComparer : IEqualityComparer<Uri>, IComparer<Uri>
  {
    UriComparer()
    {
    }

    UriComparer(UriComparer uriComparer)
    {
    }

    public bool Equals(Uri x, Uri y)
    {
      return UriComparer.CompareUri(x, y) == 0;
    }

    public int GetHashCode(Uri obj)
    {
      // The hash uses the same components and case rule as the comparison, so equal URIs hash
      // equally; null hashes to 17*23+1, which is 392.
      return unchecked(17 * 23) + ((null != obj) ? StringComparer.OrdinalIgnoreCase.GetHashCode(obj.GetComponents(UriComponents.SerializationInfoString, UriFormat.UriEscaped)) : 1);
    }

    public int Compare(Uri x, Uri y)
    {
      return UriComparer.CompareUri(x, y);
    }

    public static int CompareUri(Uri x, Uri y)
    {
      if ((null == x) && (null == y))
        return 0;
      if (null == x)
        return -1;
      if (null == y)
        return +1;
      return Uri.Compare(x, y, UriComponents.SerializationInfoString, UriFormat.UriEscaped, StringComparison.OrdinalIgnoreCase);
    }

    public static UriComparer CreateUriComparer()
    {
      return new UriComparer();
    }
  }
}
