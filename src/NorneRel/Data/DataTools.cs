namespace NorneRel.Data
{
}
