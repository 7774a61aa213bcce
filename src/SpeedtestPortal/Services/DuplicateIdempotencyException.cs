/*
 * Declares an exception that carries only a caller-supplied message, passed unchanged to the base
 * Exception.
 */
namespace SpeedtestPortal.Services;

public class DuplicateIdempotencyException(string message) : Exception(message);
