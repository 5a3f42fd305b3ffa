/*
 * Each request loads the scan server named in the request and all performance targets into public
 * fields for the page markup, and the License field is read from the cache.
 */
using System;
using System.Collections.Generic;
using GARTATRO.Controllers;
using GARTATRO.DAL;
using GARTATRO.Models;
using GARTATRO;

public partial class Scanning_PerformanceScanning : System.Web.UI.Page
{
  public List<PerformanceTarget> PerformanceTargets;
  public string ScanServer;
  /// <summary>
  /// This is read from the cache when the page object is created, before Page_Load runs. The cast
  /// throws if the cached item is of another type.
  /// </summary>
  public License License = (License)CacheController.GetFromCache(GARTATRO.Enums.CacheItem.License);

  protected void Page_Load(object sender, EventArgs e)
  {
    PerformanceTargetController performanceTargetController = new PerformanceTargetController(new PerformanceTargetRepository());

    ScanServer = Request["Server"];
    PerformanceTargets = performanceTargetController.GetPerformanceTargets();
  }
}
