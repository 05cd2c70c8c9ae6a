// compost: the game's native track builder. Turns a song's loudness curve (one sum per 1024
// samples) into the rings of a downhill track, read back by TrackServer.cs.
#include <algorithm>
#include <cmath>
#include <cstddef>
#include <cstdint>
#include <cstring>
#include <vector>

namespace {

// Must match TrackServer.remoteNode as the runtime lays it out in the pinned array:
// a managed bool is one byte, followed by three bytes of padding.
struct Vec3 { float x, y, z; };
struct Ring {
	Vec3 pos;
	Vec3 rotVector;		// x yaw, y pitch in degrees (positive pitch points downhill)
	float intensity;
	float seconds;
	float jumpSeconds;
	float maxAir;
	bool hasBlock;
	float trafficStrength;
	int32_t trafficChainStart;
	int32_t trafficChainEnd;
};
static_assert(sizeof(Ring) == 56 && offsetof(Ring, hasBlock) == 40 && offsetof(Ring, trafficStrength) == 44,
	"Ring layout must match TrackServer.remoteNode");

struct Rules {
	float minSpeed, maxSpeed;		// world units travelled per sum (1/43 s)
	float minimumBestJumpTime;
	bool downhillOnly;
	float uphillScaler, downhillScaler;
	bool averagedFlatSlopes;
	float smootherUphill, smootherDownhill;
	float gravity;					// added to vertical speed every 0.02 s, as the game's flight does
};

const float kRingLength = 3.0f;		// world distance between rings, as Highway's straightened copy uses
const float kMaxPitch = 25.0f;		// degrees before the up/down scalers
const int kSmoothRadius = 5;		// sums each side for the intensity curve (~0.12 s)
const int kPeakRadius = 4;			// a block's peak is the loudest sum within this many each side
const int kLocalRadius = 43;		// ~1 s each side for the local loudness level
const float kPeakOverLocal = 1.25f;	// a peak (and a chain) must be this much louder than its surroundings
const float kPeakFloor = 0.15f;		// and at least this share of the song's loud level

std::vector<Ring> built;
float bestJumpTime = 0;

const float kDeg2Rad = 0.01745329252f;

// Mean of v[a..b] clamped to the array, from prefix sums p (p[i] = sum of v[0..i-1]).
float WindowMean(const std::vector<double>& p, int a, int b) {
	int n = (int)p.size() - 1;
	a = std::max(a, 0);
	b = std::min(b, n - 1);
	return (float)((p[b + 1] - p[a]) / (b - a + 1));
}

std::vector<double> Prefix(const std::vector<float>& v) {
	std::vector<double> p(v.size() + 1, 0.0);
	for (size_t i = 0; i < v.size(); i++) p[i + 1] = p[i] + v[i];
	return p;
}

// Pitch the music asks for at a loudness (0..1 of the song's loud level).
float TargetPitch(float loud, float pivot, const Rules& r) {
	float d = loud - pivot;
	if (d > 0) return d / std::max(1e-6f, 1 - pivot) * kMaxPitch * r.downhillScaler;
	if (r.downhillOnly) return 0;
	return d / std::max(1e-6f, pivot) * kMaxPitch * r.uphillScaler;
}

// Travel per sum: slowest on the steepest climb, fastest on the steepest descent.
float SpeedAt(float pitch, const Rules& r) {
	float lo = r.downhillOnly ? 0 : -kMaxPitch * r.uphillScaler;
	float hi = kMaxPitch * r.downhillScaler;
	float f = hi > lo ? (pitch - lo) / (hi - lo) : 1;
	f = std::min(1.0f, std::max(0.0f, f));
	return std::max(1e-3f, r.minSpeed + (r.maxSpeed - r.minSpeed) * f);
}

// Air time and greatest height above the track of a jump leaving ring i along its pitch at its
// speed: the rider keeps the track's pace forward while height follows gravity until it meets
// the track again. A jump that never lands before the end counts as none.
void Jump(std::vector<Ring>& rings, int i, float speed, float g) {
	Ring& from = rings[i];
	from.jumpSeconds = 0;
	from.maxAir = 0;
	if (g >= 0) return;
	float vy = -speed * std::sin(from.rotVector.y * kDeg2Rad);
	float prevAbove = 0, prevT = 0, maxAir = 0;
	for (size_t j = i + 1; j < rings.size(); j++) {
		float t = rings[j].seconds - from.seconds;
		float above = from.pos.y + vy * t + 0.5f * g * t * t - rings[j].pos.y;
		if (above <= 0) {
			from.jumpSeconds = prevT + (t - prevT) * prevAbove / (prevAbove - above);
			from.maxAir = maxAir;
			return;
		}
		maxAir = std::max(maxAir, above);
		prevAbove = above;
		prevT = t;
	}
}

int Build(const float* sums, int n, double duration, const Rules& r) {
	built.clear();
	bestJumpTime = 0;
	if (sums == nullptr || n <= 0 || !(duration > 0)) return 0;
	double secondsPerSum = duration / n;

	std::vector<float> raw(sums, sums + n);
	for (float& s : raw) s = std::isfinite(s) ? std::max(0.0f, s) : 0.0f;
	std::vector<double> rawPrefix = Prefix(raw);
	std::vector<float> intensity(n), light(n);
	for (int k = 0; k < n; k++) {
		intensity[k] = WindowMean(rawPrefix, k - kSmoothRadius, k + kSmoothRadius);
		light[k] = WindowMean(rawPrefix, k - 1, k + 1);
	}

	// The song's loud level is its 98th percentile, so a lone spike does not flatten the rest.
	std::vector<float> sorted(intensity);
	size_t q = (size_t)(0.98 * (n - 1));
	std::nth_element(sorted.begin(), sorted.begin() + q, sorted.end());
	float loudLevel = sorted[q] > 0 ? sorted[q] : 1.0f;
	std::vector<float> loud(n);
	double loudSum = 0;
	for (int k = 0; k < n; k++) {
		loud[k] = std::min(1.0f, intensity[k] / loudLevel);
		loudSum += loud[k];
	}
	// With averaged flat slopes the song's own average loudness rides flat; else half the loud level.
	float pivot = r.averagedFlatSlopes ? (float)(loudSum / n) : 0.5f;

	// Pitch eases toward the music's target, at the downhill smoother when tipping down, the uphill
	// one when rising; distance is travelled at the speed that pitch gives.
	std::vector<float> pitch(n + 1), dist(n + 1);
	pitch[0] = 0;
	dist[0] = 0;
	for (int k = 0; k < n; k++) {
		float target = TargetPitch(loud[k], pivot, r);
		float rate = target > pitch[k] ? r.smootherDownhill : r.smootherUphill;
		pitch[k + 1] = pitch[k] + (target - pitch[k]) * std::min(1.0f, std::max(0.0f, rate));
		dist[k + 1] = dist[k] + SpeedAt(pitch[k + 1], r);
	}

	// Rings are spread evenly over the distance, so the first sits at 0 s and the last at the end.
	int count = std::max(2, (int)std::lround(dist[n] / kRingLength) + 1);
	float step = dist[n] / (count - 1);
	built.resize(count);
	Vec3 at = {0, 0, 0};
	int k = 0;
	for (int i = 0; i < count; i++) {
		float d = (i == count - 1) ? dist[n] : i * step;
		while (k < n - 1 && dist[k + 1] < d) k++;
		float f = std::min(1.0f, std::max(0.0f, (d - dist[k]) / (dist[k + 1] - dist[k])));
		Ring& ring = built[i];
		ring.seconds = (float)((k + f) * secondsPerSum);
		ring.rotVector = {0, pitch[k] + (pitch[k + 1] - pitch[k]) * f, 0};
		ring.intensity = intensity[k] + (intensity[std::min(k + 1, n - 1)] - intensity[k]) * f;
		ring.trafficStrength = loud[k];
		ring.hasBlock = false;
		ring.trafficChainStart = ring.trafficChainEnd = i;
		float p = ring.rotVector.y * kDeg2Rad;
		at.y -= step * std::sin(p);
		at.z += step * std::cos(p);
		ring.pos = at;
	}

	// Blocks go where the music peaks: the loudest sum in its neighbourhood, clearly above the
	// local level. Its chain runs on over the rings while the music stays that loud; a peak
	// inside a chain belongs to it.
	std::vector<double> lightPrefix = Prefix(light);
	int ringAt = 0;
	auto RingAt = [&](double seconds) {
		while (ringAt < count - 1 && built[ringAt + 1].seconds <= seconds) ringAt++;
		if (ringAt < count - 1 && built[ringAt + 1].seconds - seconds < seconds - built[ringAt].seconds) return ringAt + 1;
		return ringAt;
	};
	int lastBlock = -1, lastChainSum = -1;
	for (int s = 0; s < n; s++) {
		float local = WindowMean(lightPrefix, s - kLocalRadius, s + kLocalRadius);
		bool peak = light[s] > kPeakOverLocal * local && light[s] > kPeakFloor * loudLevel;
		for (int j = 1; peak && j <= kPeakRadius; j++) {
			if (s - j >= 0 && light[s - j] >= light[s]) peak = false;
			if (s + j < n && light[s + j] > light[s]) peak = false;
		}
		if (!peak || s <= lastChainSum) continue;
		int ring = RingAt((s + 0.5) * secondsPerSum);
		if (ring <= lastBlock) continue;
		int e = s;
		while (e + 1 < n && light[e + 1] > kPeakOverLocal * local) e++;
		lastChainSum = e;
		int savedAt = ringAt;
		int end = std::max(ring, RingAt((e + 0.5) * secondsPerSum));
		ringAt = savedAt;
		built[ring].hasBlock = true;
		built[ring].trafficStrength = std::min(1.0f, light[s] / loudLevel);
		built[ring].trafficChainStart = ring;
		built[ring].trafficChainEnd = end;
		if (lastBlock >= 0) built[lastBlock].trafficChainEnd = std::min(built[lastBlock].trafficChainEnd, ring - 1);
		lastBlock = ring;
	}

	float g = r.gravity / 0.02f;
	float sumsPerSecond = (float)(1.0 / secondsPerSum);
	for (int i = 0; i < count; i++) {
		Jump(built, i, SpeedAt(built[i].rotVector.y, r) * sumsPerSecond, g);
		if (built[i].jumpSeconds >= r.minimumBestJumpTime) bestJumpTime = std::max(bestJumpTime, built[i].jumpSeconds);
	}
	return count;
}

}

extern "C" {

// bool arguments arrive as 4-byte BOOLs (the default marshalling), so they are taken as int32_t.
int32_t cppBuildAll(const float* sums, int32_t sumsCount, double durationSeconds,
	float playerminspeed, float playerspeed, float minimumBestJumpTime,
	int32_t bDownhillOnly, float exsteepUphillScaler, float exsteepDownhillScaler,
	int32_t useAveragedFlatSlopes, float fTiltSmootherUphill, float fTiltSmootherDownhill,
	float gravity) {
	Rules r = {playerminspeed, playerspeed, minimumBestJumpTime, bDownhillOnly != 0,
		exsteepUphillScaler, exsteepDownhillScaler, useAveragedFlatSlopes != 0,
		fTiltSmootherUphill, fTiltSmootherDownhill, gravity};
	return Build(sums, sumsCount, durationSeconds, r);
}

// Copies the last build into the caller's array; false unless count matches the ring count.
int32_t cppGetBuiltData(Ring* ringsData, int32_t count) {
	if (count != (int32_t)built.size() || (count > 0 && ringsData == nullptr)) return 0;
	if (count > 0) std::memcpy(ringsData, built.data(), sizeof(Ring) * count);
	return 1;
}

// Longest air time of the last build among jumps lasting at least minimumBestJumpTime, else 0.
float cppGetBestJumpTime() {
	return bestJumpTime;
}

}
