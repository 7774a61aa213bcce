/*
 * A page of items with the total count needed for paging, and a history query filter whose
 * defaults ask for page 1 of 25, sorted by CreatedAt descending.
 */
namespace SpeedtestPortal.Models;

public class PagedResult<T>
{
    public List<T> Items { get; set; } = [];
    public int TotalCount { get; set; }
    public int Page { get; set; }
    public int PageSize { get; set; }
}

public class HistoryFilter
{
    public DateTime? FromDate { get; set; }
    public DateTime? ToDate { get; set; }
    public string? Isp { get; set; }
    public string? ClientIp { get; set; }
    public int? ServerId { get; set; }
    public string SortBy { get; set; } = "CreatedAt";
    public string SortDir { get; set; } = "desc";
    public int Page { get; set; } = 1;
    public int PageSize { get; set; } = 25;
}
