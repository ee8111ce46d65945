/*
 * Lists each kind of API check, one value per checked resource.
 */
namespace ApiChecker.Models;

public enum CheckKind
{
    Token,
    Organizations,
    Terminals,
    OrderTypes,
    Payments,
    Discounts,
    Nomenclature,
    StopLists,
    IikoWebMenuIds,
    IikoWebMenuById,
}
