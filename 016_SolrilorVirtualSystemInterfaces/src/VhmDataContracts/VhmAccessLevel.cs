/*
 * Defines three access scopes for parameters: device, board and channel.
 */
namespace Solrilor.VirtualSystem.Interfaces.VhmDataContracts
{
    public enum VhmAccessLevel { Device, Board, Channel };
}
