/*
 * Groups print data: a set of string fields in ZfBzInfo and a list of PrintProduct items, both
 * held by ProductInfo.
 */
using NordeTec.print.model;
using System.Collections.Generic;

namespace NordeTec.print.utils
{
  public class ZfBzInfo
  {
    public string ZfTitle { get; set; }
    public string Zffs { get; set; }
    public string Je { get; set; }
    public string Yh { get; set; }
    public string Bz { get; set; }
    public string ZfBz { get; set; }
    public string Summary { get; set; }
  }
  public class ProductInfo
  {
    /// <summary>
    /// Stays null until a caller assigns it.
    /// </summary>
    public ZfBzInfo ZfBzInfo { get; set; }
    /// <summary>
    /// Readonly fixes only the reference, so items are added to this one list in place; it starts
    /// empty, never null.
    /// </summary>
    public readonly List<PrintProduct> PrintProductList = new List<PrintProduct>();
  }
}
