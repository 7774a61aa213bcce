/*
 * Serves the nodes page by rendering Index's default view.
 */
using Microsoft.AspNetCore.Mvc;

namespace SpeedtestPortal.Controllers;

public class NodesController : Controller
{
    [HttpGet("nodes")]
    public IActionResult Index() => View();
}
