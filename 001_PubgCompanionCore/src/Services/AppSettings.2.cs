namespace PubgCompanion.Core.Services
{
}
