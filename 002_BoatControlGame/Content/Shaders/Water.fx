// Ripples the water sprite drawn by RenderWaterEffect: RefractionTexture, scrolled by Time along
// WindDirection and tiled RippleSize times, offsets where the sprite (sampler s0) is sampled, scaled
// by WaveStrength.
float Time;
float RippleSize;
float WaveStrength;
float2 WindDirection;
texture RefractionTexture;

sampler WaterSampler : register(s0);
sampler RefractionSampler = sampler_state { Texture = <RefractionTexture>; AddressU = Wrap; AddressV = Wrap; };

float4 WaterPS(float4 color : COLOR0, float2 texCoord : TEXCOORD0) : COLOR0
{
    float4 bump = tex2D(RefractionSampler, texCoord * RippleSize + WindDirection * Time);
    float2 offset = (bump.rg - 0.5) * WaveStrength * 0.1;
    return tex2D(WaterSampler, texCoord + offset) * color;
}

technique Water
{
    pass Pass1
    {
        PixelShader = compile ps_2_0 WaterPS();
    }
}
