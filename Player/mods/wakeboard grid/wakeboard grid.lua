-- Wakeboard grid: blocks fill the puzzle grid, and a full grid gives a big trick multiplier.
GameplaySettings{
	usetraffic = true,
	usepuzzlegrid = true,
}
