/*
 * Exposes GET api/analytics, which passes the optional fromDate and toDate query values unchanged
 * to DatabaseService.GetAnalyticsAsync and returns its result as a 200 response.
 */
using Microsoft.AspNetCore.Mvc;
using SpeedtestPortal.Services;

namespace SpeedtestPortal.Controllers;

[ApiController]
[Route("api/analytics")]
public class AnalyticsController : ControllerBase
{
    private readonly DatabaseService _db;

    public AnalyticsController(DatabaseService db)
    {
        _db = db;
    }

    [HttpGet]
    public async Task<IActionResult> GetAnalytics(
        [FromQuery] DateTime? fromDate,
        [FromQuery] DateTime? toDate)
    {
        var data = await _db.GetAnalyticsAsync(fromDate, toDate);
        return Ok(data);
    }
}
