/*
 * Renders the portal's MVC pages. Index, History and Analytics only return their views. Embed
 * reuses the Index view with embed settings placed in ViewData. Result loads a stored test and its
 * samples from DatabaseService into a ResultPage model, or answers 404.
 */
using Microsoft.AspNetCore.Mvc;
using SpeedtestPortal.Services;

namespace SpeedtestPortal.Controllers;

public class HomeController : Controller
{
    private readonly DatabaseService _db;

    public HomeController(DatabaseService db)
    {
        _db = db;
    }

    public IActionResult Index()
    {
        return View();
    }

    [HttpGet("embed")]
    public IActionResult Embed(string? theme, int? host)
    {
        ViewData["Embed"] = true;
        // Any theme other than exactly "light" becomes "dark", and a host that is not positive is
        // stored as null.
        ViewData["EmbedTheme"] = theme == "light" ? "light" : "dark";
        ViewData["EmbedHost"] = host is > 0 ? host : null;
        return View("Index");
    }

    [Route("result/{resultId:guid}")]
    public async Task<IActionResult> Result(Guid resultId)
    {
        var result = await _db.GetResultByIdAsync(resultId);
        // Samples are fetched only after the result is found to exist.
        if (result is null) return NotFound();
        var samples = await _db.GetSamplesAsync(resultId);
        return View(new SpeedtestPortal.Models.ResultPage(result, samples));
    }

    [Route("history")]
    public IActionResult History()
    {
        return View();
    }

    [Route("analytics")]
    public IActionResult Analytics()
    {
        return View();
    }
}
