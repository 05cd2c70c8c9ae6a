-- Wakeboard: no blocks and no grid; cut across the wake and jump at the intense moments.
GameplaySettings{
	usetraffic = false,
	usepuzzlegrid = false,
	usejumpmarkers = true,
}
