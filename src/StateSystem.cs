// The system an AState belongs to; AState only holds it.
public class StateSystem
{
}
