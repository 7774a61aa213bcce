/*
 * Serves the history API: paged and filtered result listings, a server list, single results by id,
 * and a file export. GetHistory and Export both build a HistoryFilter from the same query fields
 * and pass it to DatabaseService.GetHistoryAsync. Export then renders the returned items as CSV or
 * as an XLSX workbook. Its timestamps are shifted from UTC into a time zone picked from the
 * request.
 */
using Microsoft.AspNetCore.Mvc;
using SpeedtestPortal.Models;
using SpeedtestPortal.Services;

namespace SpeedtestPortal.Controllers;

[ApiController]
[Route("api/history")]
public class HistoryController : ControllerBase
{
    private readonly DatabaseService _db;

    public HistoryController(DatabaseService db)
    {
        _db = db;
    }

    [HttpGet]
    public async Task<IActionResult> GetHistory(
        [FromQuery] DateTime? fromDate,
        [FromQuery] DateTime? toDate,
        [FromQuery] string? isp,
        [FromQuery] string? clientIp,
        [FromQuery] int? serverId,
        [FromQuery] string? sortBy,
        [FromQuery] string? sortDir,
        [FromQuery] int page = 1,
        [FromQuery] int pageSize = 25)
    {
        // Missing sort values fall back to CreatedAt descending, page is raised to at least 1, and
        // pageSize is clamped to 1..100, so page=0&pageSize=500 becomes page 1 of 100 rows.
        var filter = new HistoryFilter
        {
            FromDate = fromDate,
            ToDate = toDate,
            Isp = isp,
            ClientIp = clientIp,
            ServerId = serverId,
            SortBy = sortBy ?? "CreatedAt",
            SortDir = sortDir ?? "desc",
            Page = Math.Max(1, page),
            PageSize = Math.Clamp(pageSize, 1, 100)
        };

        var result = await _db.GetHistoryAsync(filter);
        return Ok(result);
    }

    [HttpGet("servers")]
    public async Task<IActionResult> GetServers()
    {
        var nodes = await _db.GetServerNodesAsync(true);
        // Projects each node to only its Id and Name.
        return Ok(nodes.Select(node => new { node.Id, node.Name }));
    }

    /// <summary>
    /// The guid route constraint keeps non-GUID paths from matching this action.
    /// </summary>
    [HttpGet("{resultId:guid}")]
    public async Task<IActionResult> GetResult(Guid resultId)
    {
        var result = await _db.GetResultByIdAsync(resultId);
        return result is null ? NotFound() : Ok(result);
    }

    [HttpGet("export")]
    public async Task<IActionResult> Export(
        [FromQuery] DateTime? fromDate,
        [FromQuery] DateTime? toDate,
        [FromQuery] string? isp,
        [FromQuery] string? clientIp,
        [FromQuery] int? serverId,
        [FromQuery] string? sortBy,
        [FromQuery] string? sortDir,
        [FromQuery] string format = "xlsx",
        [FromQuery] string? zone = null,
        [FromQuery] int? offsetMinutes = null)
    {
        // Export asks for one page of up to 10000 rows instead of paging.
        var filter = new HistoryFilter
        {
            FromDate = fromDate,
            ToDate = toDate,
            Isp = isp,
            ClientIp = clientIp,
            ServerId = serverId,
            SortBy = sortBy ?? "CreatedAt",
            SortDir = sortDir ?? "desc",
            Page = 1,
            PageSize = 10000
        };

        var result = await _db.GetHistoryAsync(filter);
        // Rewrites the Asia/Saigon id to Asia/Ho_Chi_Minh before the system lookup.
        if (zone == "Asia/Saigon")
        {
            zone = "Asia/Ho_Chi_Minh";
        }

        // Offsets outside ±840 minutes (±14 hours), or absent, fall back to 420 minutes (UTC+7).
        // For -330 the name becomes GMT-5:30, for 420 it is GMT+7, and for 0 it is GMT.
        var safeOffset = offsetMinutes is >= -840 and <= 840
            ? offsetMinutes.Value
            : 7 * 60;
        var offset = TimeSpan.FromMinutes(safeOffset);
        var offsetAmount = offset.Duration();
        var fixedOffsetName = offset == TimeSpan.Zero
            ? "GMT"
            : $"GMT{(offset < TimeSpan.Zero ? "-" : "+")}{offsetAmount.Hours}{(offsetAmount.Minutes == 0 ? "" : $":{offsetAmount.Minutes:00}")}";
        // A named zone is used only when it is 1–100 characters long and the system can find it.
        // Otherwise a custom fixed-offset zone is built whose Id is the GMT name, and that Id also
        // appears in the date column header.
        TimeZoneInfo timeZone = zone is { Length: > 0 and <= 100 } &&
                TimeZoneInfo.TryFindSystemTimeZoneById(zone, out var requestedZone)
            ? requestedZone
            : TimeZoneInfo.CreateCustomTimeZone(fixedOffsetName, offset, fixedOffsetName, fixedOffsetName);
        string[] headers =
        [
            "ID", "Date (" + (timeZone.Id == "UTC" ? "GMT" : timeZone.Id) + ")",
            "IP", "ISP", "Server", "Mode", "Ping (ms)", "Jitter (ms)",
            "Loss (%)", "Download (Mbps)", "Upload (Mbps)"
        ];

        // Stored CreatedAt values are relabelled as UTC whatever their Kind before conversion, so
        // ConvertTimeFromUtc accepts them.
        DateTime ConvertUtcToZone(DateTime value) =>
            TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(value, DateTimeKind.Utc), timeZone);

        // Column order here must match headers and the widths array, which all have 11 entries.
        object[] BuildRow(SpeedTestResult item)
        {
            return
            [
                item.ResultId.ToString(),
                ConvertUtcToZone(item.CreatedAt),
                item.ClientIp,
                item.Isp,
                item.ServerName,
                item.TestMode,
                item.PingMedianMs,
                item.JitterMs,
                item.PacketLossPercent,
                item.DownloadSpeedMbps,
                item.UploadSpeedMbps
            ];
        }

        // rows is a lazy sequence, and only one of the two branches below enumerates it.
        var rows = result.Items.Select(BuildRow);
        // The file name uses today's date in the chosen zone, in the form speedwan-yyyyMMdd.
        var baseName = $"speedwan-{ConvertUtcToZone(DateTime.UtcNow):yyyyMMdd}";

        if (format.Equals("csv", StringComparison.OrdinalIgnoreCase))
        {
            var csv = new System.Text.StringBuilder();
            csv.AppendLine(string.Join(',', headers));
            foreach (var row in rows)
            {
                csv.AppendLine(string.Join(',', row.Select(CsvCell)));
            }
            // Passing true gives the encoding a UTF-8 byte-order mark, which is prepended so
            // spreadsheet programs detect the charset.
            var utf8 = new System.Text.UTF8Encoding(true);
            return File(utf8.GetPreamble().Concat(utf8.GetBytes(csv.ToString())).ToArray(), "text/csv; charset=utf-8", baseName + ".csv");
        }

        using var workbook = new ClosedXML.Excel.XLWorkbook();
        var sheet = workbook.Worksheets.Add("Results");
        for (var i = 0; i < headers.Length; i++)
        {
            sheet.Cell(1, i + 1).Value = headers[i];
        }
        sheet.Row(1).Style.Font.Bold = true;
        sheet.SheetView.FreezeRows(1);
        sheet.Column(2).Style.DateFormat.Format = "yyyy-mm-dd hh:mm:ss";
        var rowIndex = 2;
        foreach (var row in rows)
        {
            for (var i = 0; i < row.Length; i++)
            {
                var cell = sheet.Cell(rowIndex, i + 1);
                // Only string, decimal and DateTime values are written. A null or a value of any
                // other type leaves the cell empty.
                switch (row[i])
                {
                    case string value: cell.Value = value; break;
                    case decimal value: cell.Value = value; break;
                    case DateTime value: cell.Value = value; break;
                }
            }
            rowIndex++;
        }
        double[] widths = [39, 22, 42, 28, 28, 12, 12, 12, 12, 19, 17];
        for (var i = 0; i < widths.Length; i++) sheet.Column(i + 1).Width = widths[i];
        using var stream = new MemoryStream();
        workbook.SaveAs(stream);
        return File(stream.ToArray(), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", baseName + ".xlsx");
    }

    /// <summary>
    /// Formats one CSV field. Dates use the invariant format. Every field, numbers included, is
    /// wrapped in double quotes, and embedded quotes are doubled.
    /// </summary>
    private static string CsvCell(object cell)
    {
        var value = cell is DateTime date
            ? date.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)
            : Convert.ToString(cell, System.Globalization.CultureInfo.InvariantCulture) ?? "";
        // String cells whose first non-space character is +, -, = or @ get a leading apostrophe,
        // so spreadsheets read them as text rather than a formula.
        if (cell is string && value.TrimStart().FirstOrDefault() is '+' or '-' or '=' or '@')
        {
            value = "'" + value;
        }
        return "\"" + value.Replace("\"", "\"\"") + "\"";
    }
}
