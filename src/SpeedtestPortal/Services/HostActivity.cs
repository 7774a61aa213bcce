/*
 * Declares an immutable record pairing a host's registration time, optional approval time,
 * approval status text and completed-test count.
 */
namespace SpeedtestPortal.Services;

public sealed record HostActivity(
    DateTime RegisteredAt,
    DateTime? ApprovedAt,
    string ApprovalStatus,
    long CompletedTests);
